/*
 * Holds a single string Id.
 */
namespace Melreza.Core.Models
{
    public class ResponseOperationIdEntity
	{
		public string Id { get; set; }
	}
}
