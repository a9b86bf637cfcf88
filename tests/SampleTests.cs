/*
 * Drives two sample components frame by frame through SendMessage, checking that one moves out
 * along x and the other turns about x, each then coming back, and that the info component prints
 * its text and opens its link once after a click.
 */
using System;
using UnityEngine;
using Xunit;

public class SampleTests
{
	[Fact]
	public void SamplesMoveRotateAndLink()
	{
		GameObject mover = new GameObject();
		mover.AddComponent<MoveSample>();
		GameObject rotator = new GameObject();
		rotator.AddComponent<RotateSample>();
		// Start is sent before any Update so each component can set itself up before the first
		// frame.
		mover.SendMessage( "Start" );
		rotator.SendMessage( "Start" );

		// Out, then back: the least value after the peak.
		float max_x = 0f, back_x = 2f;
		float max_angle = 0f, back_angle = 90f;
		// Fifty frames of 0.05 seconds cover 2.5 seconds of simulated time.
		Time.deltaTime = 0.05f;
		for( int frame = 0; frame < 50; ++frame )
		{
			mover.SendMessage( "Update" );
			rotator.SendMessage( "Update" );
			max_x = Math.Max( max_x, mover.transform.position.x );
			max_angle = Math.Max( max_angle, rotator.transform.eulerAngles.x );
			back_x = 1.9f < max_x ? Math.Min( back_x, mover.transform.position.x ) : back_x;
			back_angle = 89f < max_angle ? Math.Min( back_angle, rotator.transform.eulerAngles.x ) : back_angle;
		}
		Assert.InRange( max_x, 1.95f, 2.05f );
		Assert.InRange( max_angle, 90f, 100f );
		Assert.InRange( back_x, -0.05f, 0.05f );
		Assert.InRange( back_angle, -10f, 1f );

		GameObject info = new GameObject();
		info.AddComponent<SampleInfo>();
		string output = Native.Capture( () =>
		{
			info.SendMessage( "OnGUI" );
			GUILayout.Click( "http://itween.pixelplacement.com" );
			info.SendMessage( "OnGUI" );
		} );
		Assert.Contains( "iTween works with C#", output );
		// Split returns one more piece than there are matches, so 2 means the link was opened
		// exactly once.
		Assert.Equal( 2, output.Split( "OpenURL: http://itween.pixelplacement.com" ).Length );
	}
}
