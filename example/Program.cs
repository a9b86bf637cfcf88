/*
 * Drives a sample run from start to finish. It picks a data directory, starts the native layer and
 * mounts that directory as a file system. It then prints every cell of a CSV table, runs a TJS
 * expression, steps through a KAG scenario with tag handlers that print, and ticks two iTween
 * sample objects for ten fixed frames. DLLManager.Initialize comes first and DLLManager.Finalizer
 * last, after every using block has disposed its native wrapper.
 */
using System;
using System.IO;
using UnityEngine;

//==============================================================================
/// <summary>
/// Plays the caller's and Unity's part: file system, CSV, TJS, KAG, then the iTween samples.
/// dotnet run --project example [-- DIR]
/// </summary>
public static class Program
{
	public static void Main( string[] args )
	{
		// With no argument the data folder under Application.dataPath is used; a given path is
		// made absolute first.
		string dir = 0 < args.Length ? Path.GetFullPath( args[0] ) : Path.Combine( Application.dataPath, "data" );

		DLLManager.Initialize();
		using( FileSystemWindows file_system = new FileSystemWindows() )
		{
			file_system.SetBaseDirectory( dir );
			file_system.AddFolder( "." );
			file_system.AddAutoPathForAllFolder();

			Console.WriteLine( "== CSV table.csv" );
			using( CsvParser csv = new CsvParser() )
			using( AFileBase file = file_system.FileOpen( "table.csv" ) )
			{
				csv.Open( file );
				for( int y = 0; y < csv.max_cell_y; ++y )
				{
					// Each row is sized by max_cell_x, so a shorter row still fills every slot
					// with whatever GetCellAsString returns for that cell.
					string[] row = new string[csv.max_cell_x];
					for( int x = 0; x < row.Length; ++x )
					{
						row[x] = csv.GetCellAsString( x, y );
					}
					Console.WriteLine( string.Join( " | ", row ) );
				}
			}

			using( TJSScript tjs = new TJSScript( file_system ) )
			{
				Console.WriteLine( "== TJS" );
				using( TJSVariant result = new TJSVariant() )
				{
					// A using variable is read-only and cannot be passed by ref, so this alias
					// carries the reference into ExecScript while result stays the object the
					// block disposes.
					TJSVariant value = result;
					tjs.ExecScript( "dm('1 + 2 * 3 = ' + (1 + 2 * 3)); 10 / 4", ref value );
					Console.WriteLine( "result: " + result.AsString() );
				}

				Console.WriteLine( "== KAG opening.ks" );
				using( KagScript kag = new KagScript( tjs ) )
				{
					kag.SetonLabelCallBack( readed => Console.WriteLine( "label *" + kag.GetCurrentLabel() ) );
					kag.AddTagCallBack( "bg", support => PrintTag( "bg", support, "storage", "time" ) );
					kag.AddTagCallBack( "se", support => PrintTag( "se", support, "storage" ) );
					// PrintTag always returns true, so the bg and se handlers return true and the
					// p handler returns false.
					kag.AddTagCallBack( "p", support => !PrintTag( "p (waits for a click)", support ) );
					kag.LoadScenario( "opening.ks" );
					// Each time Exec returns true the current line is printed and Exec runs again;
					// the loop ends on false.
					while( kag.Exec() )
					{
						Console.WriteLine( "resume at line " + kag.GetCurrentLine() );
					}
				}
			}
		}

		Console.WriteLine( "== iTween samples" );
		GameObject mover = new GameObject();
		mover.AddComponent<MoveSample>();
		GameObject rotator = new GameObject();
		rotator.AddComponent<RotateSample>();
		GameObject info = new GameObject();
		info.AddComponent<SampleInfo>();
		mover.SendMessage( "Start" );
		rotator.SendMessage( "Start" );

		// Ten frames at 0.25 each advance the samples by 2.5 seconds in all.
		Time.deltaTime = 0.25f;
		for( int frame = 1; frame <= 10; ++frame )
		{
			mover.SendMessage( "Update" );
			rotator.SendMessage( "Update" );
			Console.WriteLine( "frame " + frame + " position " + mover.transform.position + " rotation " + rotator.transform.eulerAngles );
		}

		GUILayout.Click( "http://itween.pixelplacement.com" );
		info.SendMessage( "OnGUI" );

		DLLManager.Finalizer();
	}

	/// <summary>
	/// Adds " attr=value" only for listed attributes the tag has; bg with neither storage nor time
	/// prints just "tag bg".
	/// </summary>
	static bool PrintTag( string name, KagTagSupport support, params string[] attributes )
	{
		foreach( string attribute in attributes )
		{
			if( support.IsValid( attribute ) )
			{
				name += " " + attribute + "=" + support.GetTagProperty( attribute ).AsString();
			}
		}
		Console.WriteLine( "tag " + name );
		return true;
	}
}
