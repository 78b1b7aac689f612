/*
 * Extension that moves an enum value to the next declared value and wraps from the last back to
 * the first. A struct that is not an enum throws.
 */
using System;

namespace quarefen.tools {
    public static class EnumeratorTools  {
         public static T Next<T> (this T src) where T : struct
        {
            if (!typeof(T).IsEnum) {
                throw new ArgumentException(String.Format("Argument {0} is not an Enum", typeof(T).FullName));
            }
 
            T[] Arr = (T[]) Enum.GetValues(src.GetType());
            int j = Array.IndexOf<T>(Arr, src) + 1;
            // For values {A,B,C}, C has index 2, so j is 3, which equals the length, and the
            // result is A. A value not in the list gives index -1, so j is 0 and the first value
            // is returned.
            return (Arr.Length==j) ? Arr[0] : Arr[j];                
        }   
    }
}
