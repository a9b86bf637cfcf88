/*
 * Runs KAG scenarios with show and wait handlers that record each call in a list, then compares
 * the list with the expected calls. The tests cover loading from a file or a string, file-name
 * replacement, stopping and resuming at wait, labels, inline tags, saving and restoring the
 * position, and duplicate or removed tag handlers.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

public class KagTests
{
	[Fact]
	public void ScenarioRunsWaitsSavesAndResumes()
	{
		Native.Init();
		string dir = Native.NewFolder();
		File.WriteAllText( Path.Combine( dir, "scene.ks" ),
			"; opening\n*start|Opening\n@show name=alice face=\"big smile\"\n@wait time=100\nText [show name=bob] more [wait]\n*second\n@show name=carol flag\n" );

		using( FileSystemWindows file_system = new FileSystemWindows() )
		using( TJSScript tjs = new TJSScript( file_system ) )
		{
			file_system.SetBaseDirectory( dir );
			file_system.AddFolder( "." );
			List<string> log = new List<string>();
			byte[] saved;

			using( KagScript kag = NewKag( tjs, log ) )
			{
				kag.SetReplaceEvent( name => "alias.ks" == name ? "scene.ks" : name );
				kag.LoadScenario( "alias.ks" );
				// The load event gets the replaced name and an empty label.
				Assert.Equal( new[] { "load scene.ks ''" }, log );

				Assert.True( kag.Exec() );
				Assert.True( kag.IsExecScenario() );
				Assert.Equal( "wait", kag.prev_tag_name );
				Assert.Equal( 5, kag.GetCurrentLine() );
				Assert.True( kag.Exec() );
				Assert.Equal( "start", kag.GetCurrentLabel() );
				kag.ClearCallStack();
				saved = kag.Serialize();

				// This Exec runs past label second to the end, so it returns false.
				Assert.False( kag.Exec() );
				Assert.False( kag.IsExecScenario() );
				Assert.Equal( "second", kag.GetCurrentLabel() );

				// A name longer than the buffer is cut to fit; no such file is found.
				kag.SetReplaceEvent( name => new string( 'あ', 400 ) );
				// The failed load changes neither the label nor the log, which gets no third load
				// entry.
				kag.LoadScenario( "alias.ks" );
				Assert.Equal( "second", kag.GetCurrentLabel() );
			}
			// A flag with no value reads as true, and the quotes around big smile are removed.
			Assert.Equal( new[] { "load scene.ks ''", "label False", "show name=alice face=big smile", "wait time=100",
				"show name=bob", "wait", "label False", "show name=carol flag=true" }, log );

			log.Clear();
			using( KagScript kag = NewKag( tjs, log ) )
			{
				kag.Deserialize( saved );
				Assert.Equal( "start", kag.GetCurrentLabel() );
				Assert.True( kag.Exec() );
			}
			// Deserialize reloads the file and fires the load event. The run restarts at label
			// start, which now reports as already read.
			Assert.Equal( new[] { "load scene.ks ''", "label True", "show name=alice face=big smile", "wait time=100" }, log );
		}
	}

	[Fact]
	public void LabelsReportReadOnlyAfterClearCallStack()
	{
		Native.Init();
		using( TJSScript tjs = new TJSScript( null ) )
		using( KagScript kag = NewKag( tjs, new List<string>() ) )
		{
			List<bool> readed = new List<bool>();
			kag.SetonLabelCallBack( value => readed.Add( value ) );
			kag.LoadScenarioString( "*top\n@wait\n" );
			kag.Exec();
			kag.GoToLabel( "top" );
			kag.Exec();
			kag.ClearCallStack();
			kag.GoToLabel( "*top" );
			kag.Exec();
			// Only the jump made after ClearCallStack reports the label as read. GoToLabel accepts
			// the name with or without its asterisk.
			Assert.Equal( new[] { false, false, true }, readed );
		}
	}

	[Fact]
	public void InlineTagsAmongText()
	{
		Native.Init();
		List<string> log = new List<string>();
		using( TJSScript tjs = new TJSScript( null ) )
		using( KagScript kag = NewKag( tjs, log ) )
		{
			// The unknown tag is skipped, and spaces around = in the second show are allowed. No
			// wait tag stops Exec, so it returns false.
			kag.LoadScenarioString( "Hello [show name=one]world[unknown a=1][show  name = \"two words\" ] end\n" );
			Assert.False( kag.Exec() );
			string warning = Native.Capture( () => kag.AddTagCallBack( "show", support => true ) );
			// Registering show a second time only warns. After it is removed, the @show line logs
			// nothing.
			Assert.Contains( "showはすでに登録済みです", warning );
			kag.RemoveTagCallBack( "show" );
			kag.LoadScenarioString( "@show name=three\n" );
			Assert.False( kag.Exec() );
		}
		Assert.Equal( new[] { "load  ''", "show name=one", "show name=two words", "load  ''" }, log );
	}

	/// <summary> A script whose show and wait handlers write to log; wait stops Exec. </summary>
	static KagScript NewKag( TJSScript tjs, List<string> log )
	{
		KagScript kag = new KagScript( tjs );
		kag.SetOnScenarioLoadEvent( ( file, label ) => log.Add( "load " + file + " '" + label + "'" ) );
		kag.SetonLabelCallBack( readed => log.Add( "label " + readed ) );
		kag.AddTagCallBack( "show", support => { log.Add( Describe( "show", support, "name", "face", "flag" ) ); return true; } );
		kag.AddTagCallBack( "wait", support => { log.Add( Describe( "wait", support, "time" ) ); return false; } );
		return kag;
	}

	static string Describe( string tag, KagTagSupport support, params string[] attributes )
	{
		foreach( string attribute in attributes )
		{
			// Only attributes that the tag carries are appended.
			if( support.IsValid( attribute ) )
			{
				tag += " " + attribute + "=" + support.GetTagProperty( attribute ).AsString();
			}
		}
		return tag;
	}
}
