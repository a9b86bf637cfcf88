// Replacement for the iTween tween library: Hash, MoveBy and RotateBy, with the ease and loop types
// that the samples name. The host sends Update each frame with Time.deltaTime set.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	private Vector3 amount_;
	private bool is_rotate_;
	private float time_ = 1f;
	private float delay_;
	/// <summary>
	/// The real iTween defaults to easeOutExpo. Here the default is linear, and Ease treats every
	/// name other than the two it lists as linear.
	/// </summary>
	private string ease_type_ = "linear";
	private string loop_type_ = "none";

	private bool is_running_;
	private Vector3 start_;
	private float elapsed_;
	private bool is_reverse_;

	/// <summary> Builds the table from name/value pairs. </summary>
	public static Hashtable Hash( params object[] args )
	{
		Hashtable table = new Hashtable();
		for( int i = 0; i + 1 < args.Length; i += 2 )
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	/// <summary> Moves transform.position by x/y/z over time seconds. </summary>
	public static void MoveBy( GameObject target, Hashtable args )
	{
		Launch( target, args, false );
	}

	/// <summary> Turns transform.eulerAngles by x/y/z whole turns. </summary>
	public static void RotateBy( GameObject target, Hashtable args )
	{
		Launch( target, args, true );
	}

	private static void Launch( GameObject target, Hashtable args, bool is_rotate )
	{
		iTween tween = target.AddComponent<iTween>();
		tween.is_rotate_ = is_rotate;
		tween.amount_ = new Vector3( Number( args, "x", 0f ), Number( args, "y", 0f ), Number( args, "z", 0f ) );
		if( is_rotate )
		{
			tween.amount_ = tween.amount_ * 360f;
		}
		tween.time_ = Number( args, "time", 1f );
		tween.delay_ = Number( args, "delay", 0f );
		if( args.ContainsKey( "easeType" ) )
		{
			tween.ease_type_ = args["easeType"].ToString();
		}
		if( args.ContainsKey( "loopType" ) )
		{
			tween.loop_type_ = args["loopType"].ToString();
		}
	}

	private static float Number( Hashtable args, string name, float default_value )
	{
		return args.ContainsKey( name ) ? Convert.ToSingle( args[name] ) : default_value;
	}

	private void Update()
	{
		if( !is_running_ )
		{
			delay_ -= Time.deltaTime;
			if( 0f < delay_ )
			{
				return;
			}
			is_running_ = true;
			start_ = is_rotate_ ? transform.eulerAngles : transform.position;
			elapsed_ = -delay_;
		}
		else
		{
			elapsed_ += Time.deltaTime;
		}

		// The real iTween removes itself once a non-looping tween ends. Here the component stays
		// and writes the end value on every Update.
		while( elapsed_ >= time_ && "none" != loop_type_ )
		{
			elapsed_ -= time_;
			if( "pingPong" == loop_type_ )
			{
				is_reverse_ = !is_reverse_;
			}
		}

		float percent = Math.Min( elapsed_ / time_, 1f );
		if( is_reverse_ )
		{
			percent = 1f - percent;
		}

		Vector3 value = start_ + amount_ * Ease( percent );
		if( is_rotate_ )
		{
			transform.eulerAngles = value;
		}
		else
		{
			transform.position = value;
		}
	}

	private float Ease( float t )
	{
		switch( ease_type_ )
		{
		case "easeInOutExpo":
			if( 0f >= t || 1f <= t )
			{
				return t <= 0f ? 0f : 1f;
			}
			return t < 0.5f
				? (float)Math.Pow( 2, 20 * t - 10 ) / 2f
				: (2f - (float)Math.Pow( 2, -20 * t + 10 )) / 2f;
		case "easeInOutBack":
			const float overshoot = 1.70158f * 1.525f;
			float u = t * 2f;
			if( u < 1f )
			{
				return u * u * ((overshoot + 1f) * u - overshoot) / 2f;
			}
			u -= 2f;
			return (u * u * ((overshoot + 1f) * u + overshoot) + 2f) / 2f;
		default:
			return t;
		}
	}
}
