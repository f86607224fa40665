namespace SyneRex.CoreShared.LocalRepository
{
	/// <summary>
	/// Local store of an entity that a sync manager pushes and pulls; the sync bookkeeping lives
	/// in the TransmitState column that every repository keeps.
	/// </summary>
	public interface IBaseSyncLocalRepository<TEntity, TPrimaryKey> : IBaseLocalRepository<TEntity, TPrimaryKey> where TEntity : class
	{
	}
}
