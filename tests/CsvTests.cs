/*
 * Reads CSV tables from real files through the folder file system and checks CsvParser's cell
 * getters. The tests cover Shift-JIS text, quoted cells, mixed line endings, numeric and boolean
 * reads, cells outside the table, and three-part vector cells.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class CsvTests
{
	/// <summary>
	/// The file and the file system are disposed before the parser is returned, so the parsed cells
	/// must outlive both.
	/// </summary>
	static CsvParser OpenTable( byte[] bytes )
	{
		string dir = Native.NewFolder();
		File.WriteAllBytes( Path.Combine( dir, "table.csv" ), bytes );
		using( FileSystemWindows file_system = new FileSystemWindows() )
		{
			file_system.SetBaseDirectory( dir );
			file_system.AddFolder( "." );
			CsvParser parser = new CsvParser();
			using( AFileBase file = file_system.FileOpen( "table.csv" ) )
			{
				Assert.True( parser.Open( file ) );
			}
			return parser;
		}
	}

	[Fact]
	public void ReadsCellsOfATable()
	{
		Native.Init();
		Encoding.RegisterProvider( CodePagesEncodingProvider.Instance );
		// Rows end in CR LF, LF and a bare CR. The third row's first cell is quoted and holds a
		// comma, doubled quotes and a line break. This gives four rows of at most four cells.
		byte[] bytes = Encoding.GetEncoding( 932 ).GetBytes( "name,count,rate,flag\r\nメイド,12,1.5,TRUE\n\"a, \"\"b\"\"\nc\",0,x,0\rshort\n" );
		using( CsvParser parser = OpenTable( bytes ) )
		{
			Assert.True( parser.IsValid() );
			Assert.Equal( 4, parser.max_cell_x );
			Assert.Equal( 4, parser.max_cell_y );

			// Cells are addressed as (column, row).
			Assert.Equal( "メイド", parser.GetCellAsString( 0, 1 ) );
			Assert.Equal( "a, \"b\"\nc", parser.GetCellAsString( 0, 2 ) );
			Assert.Equal( "short", parser.GetCellAsString( 0, 3 ) );
			Assert.Equal( Encoding.ASCII.GetBytes( "count" ), parser.GetCellAsBinary( 1, 0 ) );

			Assert.Equal( 12, parser.GetCellAsInteger( 1, 1 ) );
			Assert.Equal( 1.5f, parser.GetCellAsReal( 2, 1 ) );
			// Cell (2, 2) holds x, which reads as integer 0. The bool reads below take TRUE and 12
			// as true and 0 as false.
			Assert.Equal( 0, parser.GetCellAsInteger( 2, 2 ) );
			Assert.True( parser.GetCellBool( 3, 1 ) );
			Assert.True( parser.GetCellBool( 1, 1 ) );
			Assert.False( parser.GetCellBool( 3, 2 ) );

			Assert.True( parser.IsCellToExistData( 0, 3 ) );
			// The last row holds only short, so its second cell has no data.
			Assert.False( parser.IsCellToExistData( 1, 3 ) );
		}
	}

	[Fact]
	public void CellsOutsideTheTableAreEmpty()
	{
		Native.Init();
		using( CsvParser parser = OpenTable( Encoding.ASCII.GetBytes( "a,,c\n" ) ) )
		{
			// For the row a,,c, indices out of range and negative indices read as empty text, 0 or
			// null, and the empty middle cell gives null binary data.
			Assert.Equal( String.Empty, parser.GetCellAsString( 5, 0 ) );
			Assert.Equal( String.Empty, parser.GetCellAsString( 0, 1 ) );
			Assert.Null( parser.GetCellAsBinary( 1, 0 ) );
			Assert.Null( parser.GetCellAsBinary( 0, 9 ) );
			Assert.Equal( 0, parser.GetCellAsInteger( -1, 0 ) );
			Assert.False( parser.IsCellToExistData( 3, 0 ) );
		}

		using( CsvParser parser = new CsvParser() )
		{
			Assert.False( parser.IsValid() );
			// A parser that was never opened is invalid, and opening a missing-file object fails.
			Assert.False( parser.Open( new FileWfNull() ) );
		}
	}

	[Fact]
	public void Vector3CellsNeedThreeParts()
	{
		Native.Init();
		using( CsvParser parser = OpenTable( Encoding.ASCII.GetBytes( "\"1.5,0,-2\",\"1,2\"\n" ) ) )
		{
			Vector3 vector = parser.GetCellAsVector3( 0, 0 );
			Assert.Equal( new[] { 1.5f, 0f, -2f }, new[] { vector.x, vector.y, vector.z } );

			// Dotted decimals read the same under a locale with a decimal comma.
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo( "de-DE" );
			vector = parser.GetCellAsVector3( 0, 0 );
			CultureInfo.CurrentCulture = culture;
			Assert.Equal( new[] { 1.5f, 0f, -2f }, new[] { vector.x, vector.y, vector.z } );

			// Cell (1, 0) has only two parts, so the read throws with this message.
			Exception error = Assert.Throws<Exception>( () => parser.GetCellAsVector3( 1, 0 ) );
			Assert.Equal( "Vector3形式ではありません", error.Message );
		}
	}
}
