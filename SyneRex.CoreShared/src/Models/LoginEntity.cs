/*
 * Plain pair of settable strings, Identifiant and Password, with no behavior.
 */
namespace SyneRex.CoreShared.Models
{
    public class LoginEntity
    {
        public string Identifiant { get; set; }
        public string Password { get; set; }
    }
}
