// Part of the stand-in for DOTween: starts and kills tweens; a hidden object steps them every frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		private static List<Tween> m_Tweens = new List<Tween>();
		private static DOTweenComponent m_Component = null;

		public static Tween To(Func<float> getter, Action<float> setter, float endValue, float duration)
		{
			if (m_Component == null)
			{
				// The driver is made on first use, or anew after the engine was booted again; the old one's tweens die with it.
				m_Tweens.Clear();
				GameObject go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				m_Component = go.AddComponent<DOTweenComponent>();
			}
			Tween t = new Tween(getter, setter, endValue, duration);
			m_Tweens.Add(t);
			return t;
		}

		/// <summary>
		/// Tweens the alpha alone; the other channels are read anew at each step.
		/// </summary>
		public static Tween ToAlpha(Func<Color> getter, Action<Color> setter, float endValue, float duration)
		{
			return To(() => getter().a, (a) =>
			{
				Color c = getter();
				c.a = a;
				setter(c);
			}, endValue, duration);
		}

		/// <summary>
		/// Kills the tween passed in; anything else matches no tween.
		/// </summary>
		public static void Kill(object targetOrId)
		{
			Tween t = targetOrId as Tween;
			if (t != null)
			{
				t.Kill();
			}
		}

		internal static void Update(float deltaTime)
		{
			// A setter may start or kill tweens, so the list is walked as a copy.
			foreach (Tween t in m_Tweens.ToArray())
			{
				if (t.IsActive)
				{
					t.Step(deltaTime);
				}
			}
			m_Tweens.RemoveAll(t => !t.IsActive);
		}
	}

	internal class DOTweenComponent : MonoBehaviour
	{
		// DOTween's default update: scaled time, once a frame.
		private void Update()
		{
			DOTween.Update(Time.deltaTime);
		}
	}
}
