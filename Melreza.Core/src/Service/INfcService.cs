/*
 * Two parameterless async NFC calls, Send and Get, that return no data.
 */
using System.Threading.Tasks;

namespace Melreza.Core.Service
{
    public interface INfcService
    {
        Task Send();
        Task Get();
    }
}
