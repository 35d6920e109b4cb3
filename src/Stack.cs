using System.Data.SqlClient;
using System.Collections;


namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
	/// <summary>
	/// Legacy Vault Stack support
	/// </summary>
	public class Stack : System.Collections.Stack
	{
		public Stack():base()	
		{			
		}
	}
}
