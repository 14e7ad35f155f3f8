/*
 * Holds the state of the partial SQLEngine class: the static fields are shared by every SQLEngine
 * in the process, and one field is created anew for each instance.
 */
using System; using System.Text; using System.Diagnostics; using System.Collections; using System.Collections.Generic; using System.IO; using System.Text.RegularExpressions; using System.Reflection; using System.Data; using System.Data.Common; using System.Data.SqlClient; using System.Data.OleDb; using System.Runtime.InteropServices; using System.Runtime.Serialization; namespace BribeRel.Net { 
#pragma warning disable 109, 114, 219, 429, 162
	internal sealed partial class SQLEngine {
		static SQLEngine.FunctionDefinition[] th;
		static SQLEngine.dg to;
		static string ug;
		static int uh;
		/// <summary>
		/// Internal, so other types in the assembly can set it; it stays null until something
		/// assigns it.
		/// </summary>
		internal static TextWriter ur;
		static SQLEngine.FunctionTable ve;
		static int[] vg;
		static SQLEngine.lc vo;
		static SQLEngine.mo vp;
		public static SQLEngine.lc vq;
		public static SQLEngine.lc vr;
		static SQLEngine.Vfs wq;
		/// <summary>
		/// Built per instance, unlike the static fields above.
		/// </summary>
		SQLEngine.im xi = new SQLEngine.im();
	}
#pragma warning restore 109, 114, 219, 429, 162
}
