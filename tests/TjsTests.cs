/*
 * Checks the TJS bindings: a variant's type and conversions as each setter replaces its value, a
 * reference over the same native value clearing it, scripts calling a managed function added with
 * AddFunction, a script file read through a file system, and the operator rules for numbers,
 * strings and unknown functions.
 */
using System.IO;
using Xunit;

public class TjsTests
{
	[Fact]
	public void VariantsHoldEachType()
	{
		Native.Init();
		using( TJSVariant variant = new TJSVariant() )
		{
			// A new variant is void and converts to an empty string.
			Assert.Equal( TJSVariantRef.Type.tvtVoid, variant.type );
			Assert.Equal( "", variant.AsString() );

			variant.SetInteger( 42 );
			Assert.Equal( TJSVariantRef.Type.tvtInteger, variant.type );
			Assert.Equal( "42", variant.AsString() );
			Assert.Equal( 42f, variant.AsReal() );

			variant.SetReal( -2.75f );
			Assert.Equal( TJSVariantRef.Type.tvtReal, variant.type );
			// -2.75 converts to -2, rounding toward zero.
			Assert.Equal( -2, variant.AsInteger() );
			Assert.Equal( "-2.75", variant.AsString() );

			variant.SetString( "ことば" );
			Assert.Equal( TJSVariantRef.Type.tvtString, variant.type );
			Assert.Equal( "ことば", variant.AsString() );
			// A string that is not a number converts to 0.
			Assert.Equal( 0, variant.AsInteger() );

			variant.SetBool( true );
			Assert.True( variant.AsBool() );
			Assert.Equal( 1, variant.AsInteger() );

			// The reference wraps the variant's own native pointer, so Clear through it leaves the
			// variant void; only the variant is disposed here.
			TJSVariantRef reference = new TJSVariantRef( variant.object_data.object_ptr );
			reference.Clear();
			Assert.Equal( TJSVariantRef.Type.tvtVoid, variant.type );
		}
	}

	[Fact]
	public void ScriptsCallManagedFunctions()
	{
		Native.Init();
		using( TJSScript script = new TJSScript( null ) )
		using( TJSVariant result = new TJSVariant() )
		{
			int calls = 0;
			script.AddFunction( "mul", ( param, ret ) =>
			{
				++calls;
				ret.SetInteger( param[0].AsInteger() * param[1].AsInteger() );
			} );

			// A using variable is read-only and cannot be passed by ref, so ExecScript gets a
			// local copy.
			TJSVariant value = result;
			// mul runs twice: 6 × 7 is printed through dm, and 2 × 3 + 1 = 7, the last expression,
			// becomes the result.
			string output = Native.Capture( () => script.ExecScript( "dm(\"score:\" + mul(6, 7)); mul(2, 3) + 1", ref value ) );
			// Carriage returns are removed so the check does not depend on line endings.
			Assert.Equal( "score:42\n", output.Replace( "\r", "" ) );
			Assert.Equal( 2, calls );
			Assert.Equal( 7, result.AsInteger() );
		}
	}

	[Fact]
	public void ScriptFilesRunFromAFileSystem()
	{
		Native.Init();
		string dir = Native.NewFolder();
		// The last statement, (1 + 2) × 4 = 12, becomes the result.
		File.WriteAllText( Path.Combine( dir, "calc.tjs" ), "dm('from file');\n(1 + 2) * 4;\n" );
		using( FileSystemWindows file_system = new FileSystemWindows() )
		using( TJSScript script = new TJSScript( file_system ) )
		using( TJSVariant result = new TJSVariant() )
		{
			file_system.SetBaseDirectory( dir );
			file_system.AddFolder( "." );
			string output = Native.Capture( () => script.EvalScript( file_system.FileOpen( "calc.tjs" ), result ) );
			Assert.Contains( "from file", output );
			Assert.Equal( 12, result.AsInteger() );
		}
	}

	[Fact]
	public void ExpressionRules()
	{
		Native.Init();
		using( TJSScript script = new TJSScript( null ) )
		using( TJSVariant result = new TJSVariant() )
		{
			script.AddFunction( "seven", ( param, ret ) => ret.SetInteger( 7 + param.Length ) );
			script.AddFunction( "text", ( param, ret ) => ret.SetString( "12" ) );

			script.EvalScript( "2 + 3 * 4 - -1", result );
			Assert.Equal( 15, result.AsInteger() );
			// 20 / 8 gives the real 2.5, so division yields a real even for integer operands.
			script.EvalScript( "(2 + 3) * 4 / 8", result );
			Assert.Equal( TJSVariantRef.Type.tvtReal, result.type );
			Assert.Equal( 2.5f, result.AsReal() );

			// Evaluation runs left to right: 'a' + 1 is "a1", then "a12", while 1 + 2 adds to 3
			// before the string joins.
			script.EvalScript( "'a' + 1 + 2", result );
			Assert.Equal( "a12", result.AsString() );
			script.EvalScript( "1 + 2 + 'a'", result );
			Assert.Equal( "3a", result.AsString() );

			// The string "12" is taken as a number when multiplied, giving 24.
			script.EvalScript( "text() * 2", result );
			Assert.Equal( 24, result.AsInteger() );
			// seven returns 7 plus the argument count, so no arguments gives 7.
			script.EvalScript( "seven()", result );
			Assert.Equal( 7, result.AsInteger() );
			// Calling a name never registered leaves the result void instead of throwing.
			script.EvalScript( "nobody(1)", result );
			Assert.Equal( TJSVariantRef.Type.tvtVoid, result.type );
		}
	}
}
