/*
 * Holds a single percentage value, set by the constructor and kept in a public writable field.
 */
using System.Diagnostics;
using System.Security.Cryptography;
using ixsaTra.Global;
using ixsaTra.DevCom;


namespace ixsaTra.Process
{
	class ScriptProcessorExtProcessInfoProgress
	{
		public int Percentage;
	    
		public ScriptProcessorExtProcessInfoProgress(int value)
		{
			Percentage = value;
		}
	}
}
