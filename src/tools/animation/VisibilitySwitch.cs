/*
 * Sets each listed renderer's visibility on Awake from hiddenOnAwake, and later inverts all of
 * them together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using quarefen.tools.editortools;

namespace quarefen.tools.animation
{
	public class VisibilitySwitch : MonoBehaviour
	{
		[Serializable]
		public struct MeshVisibility
		{
			[HideInInspector]
			public string name;
			public bool hiddenOnAwake;
			[SetNameTo("name")]
			public Renderer targetRenderer;
		}

		public List<MeshVisibility> meshs;

		public void Awake()
		{
			foreach (MeshVisibility mv in meshs)
			{
				mv.targetRenderer.enabled = !mv.hiddenOnAwake;
			}
		}

		public void SwitchVisibility()
		{
			foreach(MeshVisibility mv in meshs)
			{
				// Each renderer flips on its own: A on and B off becomes A off and B on.
				mv.targetRenderer.enabled = !mv.targetRenderer.enabled;
			}
		}
	}
}
