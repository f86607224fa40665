/*
 * Gets establishment records for one operator number in two ways. DownloadFromFavori asks the
 * remote API and returns the parsed XML list without saving it. GetFromFavori reads every stored
 * establishment from the repository and filters it in memory. Download errors are reported to the
 * exception service.
 */
using Autofac;
using SyneRex.CoreShared.Api;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using Melreza.Core.BU.Interface;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;
using Melreza.Core.Service.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyneRex.CoreShared.Models;

namespace Melreza.Core.BU
{
    public class EtablissementManager : BaseSyncOneWayManager<EtablissementEntity, string>, IEtablissementManager
    {
        public EtablissementManager(IEtablissementRepository etablissementRepository) : base(etablissementRepository) { }

        public async Task<List<EtablissementEntity>> DownloadFromFavori(string numero_Operateur)
        {
            try
            {
                ResponseEntity<EtablissementEntity> response = XmlParser<ResponseEntity<EtablissementEntity>>.
                    XmlToObject(await ApiClient.Connect("EtablissementEntity/", numero_Operateur), "ResponseEntity");
                return response.ObjectList;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                // A null result means the download or parse threw, which callers can tell apart
                // from an empty list.
                return null;
            }
        }

        public async Task<List<EtablissementEntity>> GetFromFavori(string numero_Operateur)
        {
            // All rows are loaded before filtering, and string == is ordinal and case-sensitive,
            // so "A1" does not match "a1".
            return (await Repository.GetAllAsync()).Where(tr => tr.Numero_Operateur == numero_Operateur).ToList();
        }
    }
}
