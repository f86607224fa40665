using Melreza.Core.Models.Notification.SubEntity;

namespace Melreza.Core.Service.Interface
{
    /// <summary>
    /// Splits scanned codes into tag and herd numbers and checks tag format.
    /// </summary>
    public interface IBarcodeBoucleDecoderService
    {
        /// <summary>
        /// Decode a scand barcode
        /// </summary>
        /// <param name="input"></param>
        /// <param name="boucle"></param>
        /// <param name="troupeau"></param>
        void Decode(string input, out string boucle, out string troupeau);

        /// <summary>
        /// Return a boucle was desided
        /// </summary>
        /// <param name="numero">only the boucle</param>
        /// <returns>if the input is a boucle</returns>
        bool IsItABoucle(string numero);

        /// <summary>
        /// Return a correct number when it's  wrong
        /// </summary>
        /// <param name="resultat"></param>
        /// <returns></returns>
        string GetBoucleCorrectFormat(string resultat);

        /// <summary>
        /// Return a boucle was desided
        /// </summary>
        /// <param name="countryCode">SELECTED_COUNTRY_CODE</param>
        /// <param name="numero">only the boucle</param>
        /// <returns>if the input is a boucle</returns>
        bool IsItABoucle(string countryCode, string numero);
    }
}
