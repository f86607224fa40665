/*
 * Carries an identifier, a new password and a validation code together in one request object.
 */
namespace Melreza.Core.Models
{
    public class NewPasswordRequestEntity
	{
		public string Identifiant { get; set; }
		public string Password { get; set; }
		public string CodeValidation { get; set; }
	}
}
