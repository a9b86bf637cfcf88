// Stand-in for UnityEngine.GUILayout: no screen here, so each label and button is a line of text on
// the console; BeginHorizontal/EndHorizontal group one line.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUILayout
	{
		private static List<string> horizontal_ = null;
		private static string clicked_ = null;

		/// <summary> The host clicks a button: the next Button with this text returns true once. </summary>
		public static void Click( string text )
		{
			clicked_ = text;
		}

		public static void Label( string text )
		{
			Write( text );
		}

		public static bool Button( string text )
		{
			Write( "[" + text + "]" );
			if( text != clicked_ )
			{
				return false;
			}
			clicked_ = null;
			return true;
		}

		public static void BeginHorizontal()
		{
			horizontal_ = new List<string>();
		}

		public static void EndHorizontal()
		{
			List<string> line = horizontal_;
			horizontal_ = null;
			if( null != line )
			{
				Console.WriteLine( string.Join( " ", line ) );
			}
		}

		private static void Write( string text )
		{
			if( null != horizontal_ )
			{
				horizontal_.Add( text );
			}
			else
			{
				Console.WriteLine( text );
			}
		}
	}
}

namespace UnityEngine.Assertions
{
	/// <summary> The namespace that SoundReaderOGG.cs imports; none of its members are called. </summary>
	public static class Assert
	{
	}
}
