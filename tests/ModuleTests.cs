/*
 * Checks the module wrapper layer: binding of exported calls, device data, unloading and reloading
 * through DLLManager, raw library and export lookup, native Vector3 arrays, disabled add-ons,
 * NDebug's assert output and delegate counting. The unload test reloads the module at its end,
 * because DLLManager's state is static and shared by every test.
 */
using System;
using UnityEngine;
using Xunit;

public class ModuleTests
{
	[Fact]
	public void LoadsBindsAndFreesTheModule()
	{
		Native.Init();
		Cm3D2Dll dll = DLLManager.cm3d2dll;
		Assert.NotNull( dll.call.file_system.GetFile );
		Assert.NotNull( dll.call.kag_script.Deserialize );
		Assert.NotNull( dll.call.color_palette.CreateByteDataFromTexture );

		IntPtr device = StaticDll.CreateDeviceData();
		Assert.NotEqual( IntPtr.Zero, device );
		StaticDll.DeleteDeviceData( device );

		// After Finalizer the wrapper constructors find no module and throw ArgumentNullException,
		// as the WfFile constructor does.
		DLLManager.Finalizer();
		Assert.Null( dll.call );
		Assert.Null( DLLManager.cm3d2dll );
		Assert.Throws<ArgumentNullException>( () => new CsvParser() );
		// Half-built wrappers are still finalized, and must not reach for the module.
		Assert.Throws<ArgumentNullException>( () => new TJSVariant() );
		Assert.Throws<ArgumentNullException>( () => new TJSScript( null ) );
		Assert.Throws<ArgumentNullException>( () => new KagScript( null ) );
		Assert.Throws<ArgumentNullException>( () => new KagTagSupport( IntPtr.Zero ) );
		// Forcing a collection runs the finalizers of those half-built objects while the module is
		// unloaded.
		GC.Collect();
		GC.WaitForPendingFinalizers();

		// Reloading leaves the shared static state usable for other tests.
		DLLManager.Initialize();
		Assert.NotNull( DLLManager.cm3d2dll.call );
	}

	[Fact]
	public void ExportLookupFailsWithZero()
	{
		// LoadLibrary turns a failed load into IntPtr.Zero instead of an exception.
		Assert.Equal( IntPtr.Zero, StaticDll.LoadLibrary( Application.dataPath + "/Plugins/cm3d2_x86.dll" ) );
		IntPtr handle = StaticDll.LoadLibrary( Application.dataPath + "/Plugins/cm3d2_x64.dll" );
		Assert.NotEqual( IntPtr.Zero, handle );
		Assert.NotEqual( IntPtr.Zero, StaticDll.GetProcAddress( handle, "DLL_File_Read" ) );
		// An unknown export name also gives IntPtr.Zero.
		Assert.Equal( IntPtr.Zero, StaticDll.GetProcAddress( handle, "DLL_File_Missing" ) );
		Assert.True( StaticDll.FreeLibrary( handle ) );
	}

	[Fact]
	public void NativeVector3Arrays()
	{
		Native.Init();
		Vector3[] source = { new Vector3( 1, 2, 3 ), new Vector3( -4, 5.5f, 6 ) };
		using( NativeArrayVector3 array = new NativeArrayVector3( ref source ) )
		using( NativeArrayVector3 copy = new NativeArrayVector3( array ) )
		using( NativeArrayVector3 target = new NativeArrayVector3( 2 ) )
		{
			Assert.Equal( 2, array.Length );
			array.Set( 0, 7, 8, 9 );
			Assert.Equal( 7f, array[0].x );
			// The copy keeps its old values after the source changes, so copying duplicates the
			// data.
			Assert.Equal( 1f, copy[0].x );
			Assert.Equal( 5.5f, copy[1].y );

			array.CopyTo( target );
			Assert.Equal( new[] { 7f, 8f, 9f, -4f, 5.5f, 6f }, Flatten( target.ToArray() ) );

			Vector3[] wrong = new Vector3[3];
			// A three-element array does not fit the two-element target, so the call throws and
			// the target keeps its values.
			Exception error = Assert.Throws<Exception>( () => target.CopyFrom( ref wrong ) );
			Assert.Equal( "size error", error.Message );
			Assert.Equal( 7f, target[0].x );
		}
	}

	[Fact]
	public void AddOnsStayDisabled()
	{
		Native.Init();
		using( FileSystemWindows file_system = new FileSystemWindows() )
		using( PluginData plugin_data = new PluginData( file_system ) )
		{
			Assert.True( plugin_data.IsEnabled( PluginData.Type.NON ) );
			foreach( PluginData.Type type in Enum.GetValues( typeof( PluginData.Type ) ) )
			{
				// Only NON reports enabled; every other type is off.
				Assert.Equal( PluginData.Type.NON == type, plugin_data.IsEnabled( type ) );
			}
		}
	}

	[Fact]
	public void AssertLogsShowsTheBoxAndThrows()
	{
		string output = Native.Capture( () =>
		{
			Exception error = Assert.Throws<Exception>( () => NDebug.Assert( false, "broken" ) );
			Assert.Equal( "broken", error.Message );
			// AssertNull(false) throws as well, and its output names NullPointerException.
			Assert.Throws<Exception>( () => NDebug.AssertNull( null != (object)null ) );
			NDebug.Assert( true, "fine" );
			// A passing Assert writes nothing, and Warning and MessageBox must not throw.
			NDebug.Warning( false, "careful" );
			NDebug.MessageBox( "title", "text" );
		} );
		Assert.Contains( "NAssert! broken", output );
		Assert.Contains( "NAssert! NullPointerException", output );
		Assert.DoesNotContain( "fine", output );
	}

	[Fact]
	public void DelegateLengthCountsTargets()
	{
		Action action = null;
		// GetLength returns 0 for a null delegate, so it can be called without a null check.
		Assert.Equal( 0, action.GetLength() );
		action += () => { };
		action += () => { };
		Assert.Equal( 2, action.GetLength() );
	}

	static float[] Flatten( Vector3[] vectors )
	{
		float[] result = new float[vectors.Length * 3];
		for( int i = 0; i < vectors.Length; ++i )
		{
			result[i * 3] = vectors[i].x;
			result[i * 3 + 1] = vectors[i].y;
			result[i * 3 + 2] = vectors[i].z;
		}
		return result;
	}
}
