// Stand-in for DOTween (DG.Tweening): real tweens on the engine stand-in's clock.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	/// <summary>
	/// Only these six eases exist here, while DOTween's Ease offers many more curves.
	/// </summary>
	public enum Ease { Linear, InQuad, OutQuad, InOutQuad, InBack, OutBack }

	/// <summary>
	/// Tweens here cannot be killed, paused, rewound or looped as DOTween's can. They run from
	/// creation until they complete, their target is destroyed, Begin or Apply throws, or the host
	/// resets.
	/// </summary>
	public abstract class Tween
	{
		const float Eps = 1e-4f;
		static readonly List<Tween> live = new List<Tween>();
		static bool hooked;
		internal float delay, duration, pos;
		internal bool alive = true, started, unscaled, nested;
		internal Ease ease = Ease.OutQuad;
		internal TweenCallback onComplete;
		internal UnityEngine.Object target;

		internal Tween(float duration)
		{
			this.duration = duration;
			if (!hooked)
			{
				hooked = true;
				Host.Tick += Tick;
				Host.Resetting += () => { foreach (var t in live) t.alive = false; live.Clear(); };
			}
			live.Add(this);
		}

		// Tweens added during a tick are not in the copy, so they start on the next one.
		static void Tick()
		{
			foreach (var t in live.ToArray())
				if (!t.nested) t.Goto(t.pos + (t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime));
			live.RemoveAll(t => !t.alive || t.nested);
		}

		// Moves to time p (delay included); a destroyed target or a throwing setter kills the tween.
		internal void Goto(float p)
		{
			if (!alive) return;
			if ((object)target != null && target == null) { alive = false; return; }
			pos = p;
			if (p < delay - Eps) return;
			bool end = p >= delay + duration - Eps;
			try
			{
				if (!started) { started = true; Begin(); }
				Apply(end ? 1 : Math.Max(0, (p - delay) / duration), end);
			}
			catch (Exception e) { alive = false; Host.Report(e); return; }
			if (!end) return;
			alive = false;
			try { onComplete?.Invoke(); }
			catch (Exception e) { Host.Report(e); }
		}

		protected virtual void Begin() { }
		protected abstract void Apply(float x, bool end);

		public CustomYieldInstruction WaitForCompletion() => new Wait { t = this };

		class Wait : CustomYieldInstruction
		{
			internal Tween t;
			public override bool keepWaiting => t.alive;
		}
	}

	public class Tweener : Tween
	{
		readonly Action begin;
		readonly Action<float> set;

		internal Tweener(UnityEngine.Object target, float duration, Action begin, Action<float> set) : base(duration)
		{
			this.target = target;
			this.begin = begin;
			this.set = set;
		}

		protected override void Begin() => begin?.Invoke();
		protected override void Apply(float x, bool end) => set?.Invoke(end ? 1 : Eval(ease, x));

		static float Eval(Ease e, float x) => e switch
		{
			Ease.Linear => x,
			Ease.InQuad => x * x,
			Ease.InOutQuad => x < .5f ? 2 * x * x : 1 - 2 * (1 - x) * (1 - x),
			Ease.InBack => x * x * (2.70158f * x - 1.70158f),
			Ease.OutBack => 1 + (x - 1) * (x - 1) * (2.70158f * (x - 1) + 1.70158f),
			_ => x * (2 - x),
		};
	}

	public class Sequence : Tween
	{
		readonly List<(Tween t, float at)> kids = new List<(Tween, float)>();
		float last;

		internal Sequence() : base(0) { }

		Sequence Add(Tween t, float at)
		{
			t.nested = true;
			kids.Add((t, at));
			duration = Math.Max(duration, at + t.delay + t.duration);
			return this;
		}

		public Sequence Append(Tween t) => Add(t, last = duration);
		public Sequence Join(Tween t) => Add(t, last);
		public Sequence AppendInterval(float interval) { duration += interval; return this; }

		protected override void Apply(float x, bool end)
		{
			foreach (var (t, at) in kids) t.Goto(end ? float.MaxValue : pos - delay - at);
		}
	}

	public static class DOTween
	{
		public static Sequence Sequence() => new Sequence();
	}

	public static class DOVirtual
	{
		public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true) =>
			new Tweener(null, delay, null, null) { unscaled = ignoreTimeScale, onComplete = callback };
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
	}

	public static class ShortcutExtensions
	{
		static Tweener To<T>(UnityEngine.Object o, Func<T> get, Action<T> set, T end, float d, Func<T, T, float, T> lerp)
		{
			T a = default;
			return new Tweener(o, d, () => a = get(), x => set(x == 1 ? end : lerp(a, end, x)));
		}

		static Tweener F(UnityEngine.Object o, Func<float> get, Action<float> set, float end, float d, bool snap = false) =>
			To(o, get, v => set(snap ? MathF.Round(v) : v), end, d, (a, b, x) => a + (b - a) * x);

		static Tweener V(Transform o, Func<Vector3> get, Action<Vector3> set, Vector3 end, float d, bool snap) =>
			To(o, get, v => set(snap ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v), end, d, Vector3.LerpUnclamped);

		public static Tweener DOFade(this Graphic g, float end, float d) =>
			F(g, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, end, d);
		public static Tweener DOFade(this CanvasGroup g, float end, float d) => F(g, () => g.alpha, a => g.alpha = a, end, d);

		public static Tweener DOMove(this Transform t, Vector3 end, float d, bool snapping = false) =>
			V(t, () => t.position, v => t.position = v, end, d, snapping);
		public static Tweener DOLocalMove(this Transform t, Vector3 end, float d, bool snapping = false) =>
			V(t, () => t.localPosition, v => t.localPosition = v, end, d, snapping);
		public static Tweener DOScale(this Transform t, float end, float d) =>
			V(t, () => t.localScale, v => t.localScale = v, new Vector3(end, end, end), d, false);

		public static Tweener DOMoveY(this Transform t, float end, float d, bool snapping = false) =>
			F(t, () => t.position.y, y => { var p = t.position; p.y = y; t.position = p; }, end, d, snapping);
		public static Tweener DOLocalMoveY(this Transform t, float end, float d, bool snapping = false) =>
			F(t, () => t.localPosition.y, y => { var p = t.localPosition; p.y = y; t.localPosition = p; }, end, d, snapping);
		public static Tweener DOAnchorPosX(this RectTransform t, float end, float d, bool snapping = false) =>
			F(t, () => t.anchoredPosition.x, x => { var p = t.anchoredPosition; p.x = x; t.anchoredPosition = p; }, end, d, snapping);
		public static Tweener DOAnchorPosY(this RectTransform t, float end, float d, bool snapping = false) =>
			F(t, () => t.anchoredPosition.y, y => { var p = t.anchoredPosition; p.y = y; t.anchoredPosition = p; }, end, d, snapping);
	}
}
