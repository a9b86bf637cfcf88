// Stand-in for UnityEngine.Application: the running program's folder and a browser-less OpenURL.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		/// <summary> The running program's folder, with no trailing separator. </summary>
		public static string dataPath
		{
			get { return AppContext.BaseDirectory.TrimEnd( Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar ); }
		}

		/// <summary> No browser runs here: the address is written to the console. </summary>
		public static void OpenURL( string url )
		{
			Console.WriteLine( "OpenURL: " + url );
		}
	}
}
