/*
 * Builds real folders and zip files, then checks what both file systems do. Files are found
 * regardless of case, bare names are found only under auto paths, and a missing name gives a
 * FileWfNull. ReadAll reads a found file through the module's raw file calls and checks that
 * disposing it makes it invalid.
 */
using System.IO;
using Xunit;

public class FileSystemTests
{
	[Fact]
	public void FolderFileSystemOpensByPathAndAutoPath()
	{
		Native.Init();
		string base_dir = Native.NewFolder();
		Directory.CreateDirectory( Path.Combine( base_dir, "Root", "Sub", "Deep" ) );
		File.WriteAllText( Path.Combine( base_dir, "Root", "Sub", "Hello.txt" ), "hello" );
		File.WriteAllText( Path.Combine( base_dir, "Root", "Sub", "Deep", "deep.txt" ), "deep" );

		using( FileSystemWindows file_system = new FileSystemWindows() )
		{
			Assert.True( file_system.IsValid() );
			Assert.True( file_system.SetBaseDirectory( base_dir ) );
			Assert.False( file_system.AddFolder( "missing" ) );
			// Folder names match regardless of case: root adds the Root folder, and a missing
			// folder is refused.
			Assert.True( file_system.AddFolder( "root" ) );

			// Paths are relative to the added folder and use backslashes. A bare file name is
			// found only in folders added as auto paths.
			Assert.True( file_system.IsExistentFile( "SUB\\hello.TXT" ) );
			Assert.False( file_system.IsExistentFile( "hello.txt" ) );
			Assert.False( file_system.AddAutoPath( "nowhere" ) );
			Assert.True( file_system.AddAutoPath( "sub" ) );
			Assert.Equal( "hello", ReadAll( file_system.FileOpen( "hello.txt" ) ) );
			Assert.False( file_system.IsExistentFile( "deep.txt" ) );

			// This adds every folder under the added ones, which reaches Deep.
			file_system.AddAutoPathForAllFolder();
			Assert.Equal( "deep", ReadAll( file_system.FileOpen( "Deep.txt" ) ) );

			using( AFileBase missing = file_system.FileOpen( "none.txt" ) )
			{
				Assert.IsType<FileWfNull>( missing );
				Assert.False( missing.IsValid() );
			}
		}
	}

	/// <summary> Reads a file object through the DLL_File_* calls, then closes it. </summary>
	public static unsafe string ReadAll( AFileBase file )
	{
		Assert.True( file.IsValid() );
		DLLFile dll_file = DLLManager.cm3d2dll.call.file;
		DLLFile.Data data = file.object_data;
		byte[] bytes = new byte[dll_file.GetSize( ref data )];
		fixed( byte* ptr = bytes )
		{
			// Asking for 10 bytes more than the size checks that Read stops at the end of the file
			// and returns the count read, which then equals the position.
			Assert.Equal( bytes.Length, dll_file.Read( ref data, new System.IntPtr( ptr ), bytes.Length + 10 ) );
		}
		Assert.Equal( bytes.Length, dll_file.GetTell( ref data ) );
		// Dispose closes the file, after which IsValid reports false.
		file.Dispose();
		Assert.False( file.IsValid() );
		return System.Text.Encoding.UTF8.GetString( bytes );
	}
}

public class ArchiveTests
{
	[Fact]
	public void ArchiveFileSystemOpensEntries()
	{
		Native.Init();
		string base_dir = Native.NewFolder();
		MakeZip( Path.Combine( base_dir, "first.zip" ), "script/Start.ks", "first" );
		MakeZip( Path.Combine( base_dir, "second.zip" ), "script/start.ks", "second", "sound/se/Click.ogg", "click" );
		File.WriteAllText( Path.Combine( base_dir, "plain.zip" ), "not a zip" );

		using( FileSystemArchive file_system = new FileSystemArchive() )
		{
			Assert.True( file_system.IsValid() );
			Assert.True( file_system.SetBaseDirectory( base_dir ) );
			Assert.False( file_system.AddArchive( "missing.zip" ) );
			// A file that is not a zip archive is refused.
			Assert.False( file_system.AddArchive( "plain.zip" ) );
			Assert.True( file_system.AddArchive( "first.zip" ) );
			Assert.True( file_system.AddArchive( "second.zip" ) );

			// Both archives hold script/start.ks in different case; the entry from the first
			// archive added is the one read.
			Assert.Equal( "first", FileSystemTests.ReadAll( file_system.FileOpen( "SCRIPT\\start.ks" ) ) );
			Assert.False( file_system.IsExistentFile( "click.ogg" ) );
			Assert.False( file_system.AddAutoPath( "voice" ) );
			// voice is not a folder in either archive, so it is refused; sound/se is accepted.
			Assert.True( file_system.AddAutoPath( "sound/se" ) );
			Assert.Equal( "click", FileSystemTests.ReadAll( file_system.FileOpen( "click.ogg" ) ) );
			Assert.False( file_system.IsExistentFile( "start.ks" ) );

			file_system.AddAutoPathForAllFolder();
			Assert.True( file_system.IsExistentFile( "start.ks" ) );
			Assert.IsType<FileWfNull>( file_system.FileOpen( "nothing.ks" ) );
		}
	}

	static void MakeZip( string path, params string[] names_and_texts )
	{
		// The arguments pair each entry name with its text, so their count must be even.
		using( System.IO.Compression.ZipArchive zip = System.IO.Compression.ZipFile.Open( path, System.IO.Compression.ZipArchiveMode.Create ) )
		{
			for( int i = 0; i < names_and_texts.Length; i += 2 )
			{
				using( StreamWriter writer = new StreamWriter( zip.CreateEntry( names_and_texts[i] ).Open() ) )
				{
					writer.Write( names_and_texts[i + 1] );
				}
			}
		}
	}
}
