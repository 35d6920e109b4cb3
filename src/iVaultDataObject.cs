using System.Data;
using System.Data.SqlClient;

namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
    /// <summary>
    /// Contract for a single loadable and savable data object. Save chooses between insert and
    /// update, with an overload that runs inside a caller-supplied connection and transaction.
    /// </summary>
    public interface iVaultDataObject
    {
        /// <summary>
        /// Describes whether the data object has been loaded or not
        /// </summary>
        bool Loaded { get; }
        /// <summary>
        /// Loads the base data object
        /// </summary>
        void Load();
        /// <summary>
        /// Set the data left on the data object
        /// </summary>
        /// <param name="row">DataRowView from a DataSet</param>
        void SetValues(DataRowView row);
        /// <summary>
        /// Set the data left on the data object
        /// </summary>
        /// <param name="reader">SqlDataReader from a DataReader</param>
        void SetValues(SqlDataReader reader);
        /// <summary>
        /// Save will determine to save an existing or save a new object
        /// </summary>
        void Save();
        /// <summary>
        /// Save will determine to save an existing or save a new object based on a SQL Transaction
        /// </summary>
        /// <param name="conn">Connection object on which to read the saved records</param>
        /// <param name="trans">Transaction object defining the transaction on which to perform the save</param>
        void Save(ref SqlConnection conn, ref SqlTransaction trans);

 

    }
}
