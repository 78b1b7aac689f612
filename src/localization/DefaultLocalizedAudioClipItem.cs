/*
 * Binds the localized item base to Unity language keys and audio clip values.
 */
using System;

using UnityEngine;

namespace quarefen.localization
{
    [Serializable]
    public class DefaultLocalizedAudioClipItem : LocalizedItemBase<SystemLanguage, AudioClip>
    {
    }
}
