/*
 * Business manager for NaissanceEntity records keyed by string, passing its repository to the
 * shared BaseManager, which supplies all behaviour.
 */
using SyneRex.CoreShared.Managers;
using Melreza.Core.BU.Interface;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;

namespace Melreza.Core.BU
{
    public class NaissanceManager : BaseManager<NaissanceEntity, string>, INaissanceManager
    {
        public NaissanceManager(INaissanceRepository naissanceRepo) : base(naissanceRepo)
        {

        }
    }
}
