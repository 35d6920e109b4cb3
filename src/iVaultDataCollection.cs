/*
 * Collections implementing this can be loaded and saved as a whole.
 */
namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
    public interface iVaultDataCollection
    {
        void Save();

        void Load();
    }
}
