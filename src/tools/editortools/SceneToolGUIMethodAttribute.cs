/*
 * Declares an empty attribute that can be applied only to methods.
 */
using System ;
namespace quarefen.tools.editortools {

	[AttributeUsage (AttributeTargets.Method)]
	public class SceneToolGUIMethodAttribute:Attribute {
	}
}
