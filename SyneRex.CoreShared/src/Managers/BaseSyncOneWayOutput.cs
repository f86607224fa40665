/*
 * Server reply to a pull: entities to insert and update locally, ids to delete, plus message and
 * success.
 */
using System.Collections.Generic;

namespace SyneRex.CoreShared.Managers
{
	public class BaseSyncOneWayOutput<TEntity, TPrimaryKey> : BaseSyncOuput where TEntity : class, new()
	{
		public IEnumerable<TEntity> Inserted { get; set; }
		public IEnumerable<TEntity> Updated { get; set; }
		public IEnumerable<TPrimaryKey> DeletedIds { get; set; }
	}
}
