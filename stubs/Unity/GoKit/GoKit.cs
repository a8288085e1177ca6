// Stand-in for GoKit (not the real library): position and scale tweens on Transforms.
// They advance every frame with the scaled delta time and land exactly on their end values.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tweens a Transform's position or scale, from values read on the tween's first frame toward an
/// absolute or relative end, and advances each tween through Go every frame until its time fraction
/// reaches one; only Linear easing exists here, unlike GoKit's many ease types.
/// </summary>
public enum GoEaseType
{
	Linear
}

public abstract class AbstractTweenProperty
{
	protected readonly Vector3 endValue;
	protected readonly bool isRelative;
	Vector3 start, end;

	protected AbstractTweenProperty (Vector3 endValue, bool isRelative)
	{
		this.endValue = endValue;
		this.isRelative = isRelative;
	}

	internal void Prepare (Transform target)
	{
		start = Get (target);
		end = isRelative ? start + endValue : endValue;
	}

	internal void Apply (Transform target, float t)
	{
		Set (target, t >= 1f ? end : start + (end - start) * t);
	}

	protected abstract Vector3 Get (Transform target);

	protected abstract void Set (Transform target, Vector3 value);
}

public class ScaleTweenProperty : AbstractTweenProperty
{
	public ScaleTweenProperty (Vector3 endValue, bool isRelative = false) : base (endValue, isRelative)
	{
	}

	protected override Vector3 Get (Transform target)
	{
		return target.localScale;
	}

	protected override void Set (Transform target, Vector3 value)
	{
		target.localScale = value;
	}
}

public class PositionTweenProperty : AbstractTweenProperty
{
	readonly bool useLocalPosition;

	public PositionTweenProperty (Vector3 endValue, bool isRelative = false, bool useLocalPosition = false) : base (endValue, isRelative)
	{
		this.useLocalPosition = useLocalPosition;
	}

	protected override Vector3 Get (Transform target)
	{
		return useLocalPosition ? target.localPosition : target.position;
	}

	protected override void Set (Transform target, Vector3 value)
	{
		if (useLocalPosition)
			target.localPosition = value;
		else
			target.position = value;
	}
}

public class GoTweenConfig
{
	internal readonly List<AbstractTweenProperty> properties = new List<AbstractTweenProperty> ();
	internal GoEaseType easeType = GoEaseType.Linear;

	public GoTweenConfig addTweenProperty (AbstractTweenProperty tweenProp)
	{
		properties.Add (tweenProp);
		return this;
	}

	/// <summary>
	/// The ease type is stored but never read, so every tween here moves linearly, unlike GoKit,
	/// which applies the chosen easing curve.
	/// </summary>
	public GoTweenConfig setEaseType (GoEaseType easeType)
	{
		this.easeType = easeType;
		return this;
	}
}

// Runs once added to Go; the start values are taken on its first frame.
public class GoTween
{
	readonly Transform target;
	readonly float duration;
	readonly GoTweenConfig config;
	float elapsed;
	bool prepared;
	internal bool finished;

	public GoTween (Transform target, float duration, GoTweenConfig config)
	{
		this.target = target;
		this.duration = duration;
		this.config = config;
	}

	// Returns true when the tween is over.
	internal bool Advance (float deltaTime)
	{
		if (finished || target == null)
			return true;
		if (!prepared) {
			prepared = true;
			foreach (AbstractTweenProperty p in config.properties)
				p.Prepare (target);
		}
		elapsed += deltaTime;
		float t = duration <= 0f || elapsed >= duration - 1e-5f ? 1f : elapsed / duration;
		foreach (AbstractTweenProperty p in config.properties)
			p.Apply (target, t);
		finished = t >= 1f;
		return finished;
	}

	public void destroy ()
	{
		finished = true;
		Go.Remove (this);
	}
}

public static class Go
{
	static readonly List<GoTween> tweens = new List<GoTween> ();

	public static void addTween (GoTween tween)
	{
		if (!tweens.Contains (tween))
			tweens.Add (tween);
	}

	public static GoTween to (Transform target, float duration, GoTweenConfig config)
	{
		GoTween tween = new GoTween (target, duration, config);
		addTween (tween);
		return tween;
	}

	internal static void Remove (GoTween tween)
	{
		tweens.Remove (tween);
	}

	// Called by the engine stand-in once a frame, after the coroutines.
	internal static void Advance (float deltaTime)
	{
		foreach (GoTween tween in tweens.ToArray ())
			if (tween.Advance (deltaTime))
				tweens.Remove (tween);
	}

	internal static void Clear ()
	{
		tweens.Clear ();
	}
}

public static class GoKitTweenExtensions
{
	public static GoTween localPositionTo (this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.to (self, duration, new GoTweenConfig ().addTweenProperty (new PositionTweenProperty (endValue, isRelative, true)));
	}

	public static GoTween positionTo (this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.to (self, duration, new GoTweenConfig ().addTweenProperty (new PositionTweenProperty (endValue, isRelative, false)));
	}
}
