using System;
using System.IO;
using Xunit;

// DLLManager and the event registries are static: one module for the whole run, one test at a time.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

static class Native
{
	static Native()
	{
		DLLManager.Initialize();
	}

	/// <summary> Makes sure the module is loaded. </summary>
	public static void Init()
	{
	}

	/// <summary> A new empty folder for one test. </summary>
	public static string NewFolder()
	{
		string path = Path.Combine( Path.GetTempPath(), "cm3d2_test_" + Guid.NewGuid().ToString( "N" ) );
		Directory.CreateDirectory( path );
		return path;
	}

	/// <summary> What the action writes to the console. </summary>
	public static string Capture( Action action )
	{
		TextWriter saved = Console.Out;
		StringWriter writer = new StringWriter();
		Console.SetOut( writer );
		try
		{
			action();
		}
		finally
		{
			Console.SetOut( saved );
		}
		return writer.ToString();
	}
}
