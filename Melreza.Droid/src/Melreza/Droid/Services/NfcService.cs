/*
 * Implements INfcService with two methods that each return null and do nothing else.
 */
using Melreza.Core.Service;
using System.Threading.Tasks;

namespace Melreza.Droid.Services
{
    class NfcService : INfcService
    {
        public Task Get()
        {
            return null;
        }

        public Task Send()
        {
            return null;
        }
    }
}
