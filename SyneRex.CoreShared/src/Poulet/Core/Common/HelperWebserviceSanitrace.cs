/*
 * A fixed lookup table that turns five-character event codes into English names for movements,
 * births, imports, changes, registers and similar events.
 */
namespace Poulet.Core.Common
{
	using System.Collections.Generic;

	public static class HelperWebserviceSanitrace
	{
		/// <summary>
		/// Every key is exactly five characters, so shorter codes carry trailing spaces ("RISK ",
		/// "PRNT ", "TMT  "). The default comparer is ordinal and case-sensitive, so a caller must
		/// pass the padded upper-case code. The indexer throws KeyNotFoundException for an unknown
		/// code, while TryGetValue returns false. The readonly modifier only stops the field being
		/// reassigned; entries can still be added or removed.
		/// </summary>
		public static readonly Dictionary<string, string> MovementType = new Dictionary<string, string>
		{
			{ "ARBTH", "Birth" },
			{ "ARIMO", "Import" },
			{ "MMEPO", "Export" },
			{ "MMDPR", "MovementDeparture" },
			{ "MMARV", "MovementArrival" },
			{ "MMLOD", "MovementLoad" },
			{ "MMUNL", "MovementUnload" },
			{ "MMIMO", "MovementImport" },
			{ "MMDPS", "MovementDepartureSlaughterhouse" },
			{ "MMDPD", "MovementDepartureDisposal" },
			{ "MMTRS", "MovementTransportation" },
			{ "CHANM", "ChangeAnimal" },
			{ "CHSNU", "ChangeSanitaryUnit" },
			{ "CHFCY", "ChangeFacility" },
			{ "CHPTY", "ChangeParty" },
			{ "RISK ", "Risk" },
			{ "PTMMT", "ParentMovement" },
			{ "PTCHG", "ParentChange" },
			{ "PTARG", "ParentAnimalRegistration" },
			{ "PTUNS", "ParentUnspecific" },
			{ "MMDST", "MovementArrivalDisposal" },
			{ "MMSLG", "MovementArrivalSlaughterhouse" },
			{ "MMAGY", "MovementArrivalAgency" },
			{ "RETAG", "Retagging" },
			{ "PRNT ", "Reprint" },
			{ "TMT  ", "Treatment" },
			{ "RGPOP", "RegisterPopulation" },
			{ "RGWAT", "RegisterWater" },
			{ "RGMAN", "RegisterManure" },
			{ "RGORD", "RegisterOrder" }
		};
	}
}
