using System;
using System.Collections;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.Loyalty.Core.SiteSettings
{
	/// <summary>
	/// Finds the program that a website belongs to.
	/// </summary>
	public class ProgramWebsiteManager
	{
		private const string PROGRAMURNFIELD = "ProgramUrn";

		/// <summary>
		/// Returns the program urn of the website whose host (without dots) is given; "" when no
		/// website has that host.
		/// </summary>
		public static string GetProgramUrnByUrl(string url)
		{
			string PROC_STEP = "";
			SqlDataReader reader = null;

			try
			{
				PROC_STEP = "Adding parameters";
				ArrayList spParams = new ArrayList();
				spParams.Add(new SqlAccessor.Parameter("@Url", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, url, 255));

				PROC_STEP = "Retrieving the program urn for " + url;
				reader = new SqlAccessor().RunSPReturnDataReader("GetProgramUrnByUrl", ref spParams);
				return reader.Read() ? SqlAccessor.GetStringValue(reader, PROGRAMURNFIELD) : "";
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", PROC_STEP, true, false);
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
			}
		}
	}
}
