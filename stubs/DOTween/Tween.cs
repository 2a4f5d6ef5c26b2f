// Part of the stand-in for DOTween: one float tween with loops and easing, stepped by DOTween.Update.
using System;

namespace DG.Tweening
{
	public enum LoopType
	{
		Restart,
		Yoyo
	}

	public enum Ease
	{
		Linear,
		OutQuad,
		InOutCirc
	}

	public class Tween
	{
		private Func<float> m_Getter;
		private Action<float> m_Setter;
		private float m_From;
		private float m_To;
		private float m_Duration;
		private float m_Elapsed = 0;
		private int m_Loops = 1;
		private LoopType m_LoopType = LoopType.Restart;
		// DOTween's default ease.
		private Ease m_Ease = Ease.OutQuad;
		private bool m_Started = false;

		internal bool IsActive = true;

		internal Tween(Func<float> getter, Action<float> setter, float endValue, float duration)
		{
			m_Getter = getter;
			m_Setter = setter;
			m_To = endValue;
			m_Duration = duration;
		}

		/// <summary>
		/// loops -1 repeats until killed.
		/// </summary>
		public Tween SetLoops(int loops, LoopType loopType)
		{
			m_Loops = loops;
			m_LoopType = loopType;
			return this;
		}

		public Tween SetEase(Ease ease)
		{
			m_Ease = ease;
			return this;
		}

		public void Kill()
		{
			IsActive = false;
		}

		internal void Step(float deltaTime)
		{
			if (!m_Started)
			{
				// The start value is read when the tween first runs.
				m_From = m_Getter();
				m_Started = true;
			}
			m_Elapsed += deltaTime;
			if (m_Loops != -1 && m_Elapsed >= m_Duration * m_Loops)
			{
				// Complete: the end of the last loop, which for an even Yoyo is the start.
				IsActive = false;
				m_Setter(m_LoopType == LoopType.Yoyo && m_Loops % 2 == 0 ? m_From : m_To);
				return;
			}
			int loop = (int)(m_Elapsed / m_Duration);
			float p = (m_Elapsed - loop * m_Duration) / m_Duration;
			if (m_LoopType == LoopType.Yoyo && loop % 2 == 1)
			{
				p = 1 - p;
			}
			m_Setter(m_From + (m_To - m_From) * Evaluate(p));
		}

		private float Evaluate(float p)
		{
			switch (m_Ease)
			{
				case Ease.OutQuad:
					return p * (2 - p);
				case Ease.InOutCirc:
					return p < 0.5f
						? (1 - (float)Math.Sqrt(1 - 4 * p * p)) / 2
						: ((float)Math.Sqrt(1 - (2 - 2 * p) * (2 - 2 * p)) + 1) / 2;
				default:
					return p;
			}
		}
	}
}
