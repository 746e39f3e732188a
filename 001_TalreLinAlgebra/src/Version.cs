/*
 * Static string constants for the product name, version and build identifiers. The private
 * constructor prevents instances.
 */
using System;

namespace TalreLin.Algebra
{
	public class Version
	{
		private Version()
		{
		}
		public static readonly string productName = "TalreLin";
		
		public static readonly string version = "2.2.1";
		
		public static readonly string buildNumber = "2.6.1.97";
		
		public static readonly string buildId = "95";
	}
}
