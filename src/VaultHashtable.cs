/*
 * Hashtable whose Add, on a duplicate key, stores a marker string in place of the value and passes
 * the error to VaultException.Handle rather than throwing.
 */
using System;
using System.Collections;

namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
	public class VaultHashtable : Hashtable
	{
		#region Constructor
		public VaultHashtable() : base() {}


		#endregion

		/// <summary>
		/// Declared without override, so it hides Hashtable.Add, and calls made through a
		/// Hashtable-typed reference skip this handling.
		/// </summary>
		public virtual void Add(object key, object value)
		{
			try
			{
				base.Add(key, value);
			}
			catch(ArgumentException ex)
			{
				// The value already stored under the key is lost; only the marker remains.
				base[key] = "#m#DuplicateKey#m#";
				VaultException vaultEx = new VaultException("Adding Duplicate Key to MessageParams:" + ex.Message);
				vaultEx.Handle(ex, "");
			}
		}
	}
}
