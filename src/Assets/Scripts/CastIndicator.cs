using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// Shows where the fishing line will land: a line drawn along the cast arc.
	public class CastIndicator : MonoBehaviour
	{
		[NonSerialized]
		public Transform CastIndicator_T;
		[NonSerialized]
		public LineRenderer CastIndicator_LineRenderer;

		void Awake()
		{
			Dictionary<string, Component> comp;
			InstaFinderUtils.DicAll(gameObject, out comp);
			CastIndicator_T = comp["CastIndicator_T"] as Transform;
			CastIndicator_LineRenderer = comp["CastIndicator_LineRenderer"] as LineRenderer;
		}

		public void RenderBezier(Bezier2 arc, int iterations)
		{
			arc.DrawUsingLineRenderer(CastIndicator_LineRenderer, iterations);
		}
	}
}
