/*
 * Runs the OGG reader over a tone file in the data folder under Application.dataPath, checking its
 * format fields, that seeking to zero replays the same samples, that a missing file leaves a read
 * buffer untouched, and that reading past the end fills zeros.
 */
using System;
using System.IO;
using Xunit;

public class SoundTests
{
	/// <summary>
	/// Roots a file system at dataPath/data and adds "." so file names resolve from that base; the
	/// caller disposes it.
	/// </summary>
	static FileSystemWindows DataFolder()
	{
		FileSystemWindows file_system = new FileSystemWindows();
		file_system.SetBaseDirectory( Path.Combine( UnityEngine.Application.dataPath, "data" ) );
		file_system.AddFolder( "." );
		return file_system;
	}

	[Fact]
	public void ReadsAndSeeksAStereoFile()
	{
		Native.Init();
		using( FileSystemWindows file_system = DataFolder() )
		using( SoundReaderOGG reader = new SoundReaderOGG( file_system ) )
		{
			reader.OpenFile( "tone.ogg" );
			Assert.True( reader.IsOpenFile() );
			Assert.Equal( 2, reader.channels );
			Assert.Equal( 22050, reader.sample_rate );
			Assert.Equal( 16, reader.sample_bit );
			Assert.Equal( 5512u, reader.sample_length );

			float[] first = new float[2048];
			reader.Read( first );
			float loudest = 0f;
			foreach( float sample in first )
			{
				Assert.InRange( sample, -1f, 1f );
				loudest = Math.Max( loudest, Math.Abs( sample ) );
			}
			// A lower bound of 0.2 makes sure the first block is not silence.
			Assert.InRange( loudest, 0.2f, 1f );

			reader.Seek( 0 );
			float[] again = new float[2048];
			reader.Read( again );
			Assert.Equal( first, again );

			reader.CloseFile();
			Assert.False( reader.IsOpenFile() );
		}
	}

	[Fact]
	public void MissingFilesAndTheEndOfTheStream()
	{
		Native.Init();
		using( FileSystemWindows file_system = DataFolder() )
		using( SoundReaderOGG reader = new SoundReaderOGG( file_system ) )
		{
			reader.OpenFile( "none.ogg" );
			Assert.False( reader.IsOpenFile() );
			float[] untouched = { 0.5f, 0.5f };
			reader.Read( untouched );
			Assert.Equal( new[] { 0.5f, 0.5f }, untouched );

			// The same reader is reused after the failed open.
			reader.OpenFile( "tone.ogg" );
			reader.Seek( 5500 );
			float[] tail = new float[100];
			// The 0.5 fill means any zero found afterwards was written by Read.
			Array.Fill( tail, 0.5f );
			reader.Read( tail );
			// 5512 − 5500 leaves 12 frames; at 2 channels that is 24 values, so from index 24
			// onward the buffer must hold zeros.
			Assert.All( tail[24..], sample => Assert.Equal( 0f, sample ) );
		}
	}
}
