/*
 * Lets callers read the outcome of an operation after it returns.
 */
using System.Data.SqlClient;

namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
    public interface iMessageReporter
    {
        int MessageNumber { get;}
        string MessageText { get;}
        string MessageCode { get;}
        VaultHashtable MessageParams { get; }
    }
}
