/*
 * Maps production codes to localized labels, with one table per animal-type code. TypeCode picks
 * the table with a string switch and builds a new Dictionary on every call, evaluating the
 * AppResources labels afresh each time, so callers own the result and may change it. Nine types
 * get a block of fourteen consecutive codes, five more get only the blank entry, and any other
 * value, including null, gets a table of species labels. Every table maps the empty string to
 * LabelUnknown, so a blank code always resolves.
 */
using System.Collections.Generic;
using SyneRex.CoreShared.Localisation;

namespace Poulet.Core.Common.Constant
{
    public static class Production
    {
        /// <summary>
        /// The default value applies only when the argument is omitted; an explicit null does not
        /// become CHCK but falls through to the default branch. Matching is exact and
        /// case-sensitive, so "chck" or " CHCK" also lands in the default table.
        /// </summary>
        public static Dictionary<string, string> TypeCode(string animalType = "CHCK")
        {
            // In each species block the label depends only on the offset from the block's first
            // code: 0 SE, 1 SV, 2 SO, 3 VL, 4 VV, 5 VOV, 6 VOL, 7 PE, 8 PV, 9 PO, 10 HatchL, 11
            // HatchM, 12 HatchLM, 13 None. Keys from one block are absent from all others, so an
            // indexer lookup with another type's code throws KeyNotFoundException, while
            // TryGetValue returns false.
            switch (animalType)
            {
                // Block C0001 to C0014. C0004 is listed first but still carries VL, which sits at
                // offset 3 from C0001, so the offset rule holds and only the listing order
                // differs.
                case "CHCK":
                    return
                        new Dictionary<string, string>()
                        {
                            {"C0004", AppResources.ProductionTypeVL},
                            {"C0001", AppResources.ProductionTypeSE},
                            {"C0002", AppResources.ProductionTypeSV},
                            {"C0003", AppResources.ProductionTypeSO},
                            {"C0005", AppResources.ProductionTypeVV},
                            {"C0006", AppResources.ProductionTypeVOV},
                            {"C0007", AppResources.ProductionTypeVOL},
                            {"C0008", AppResources.ProductionTypePE},
                            {"C0009", AppResources.ProductionTypePV},
                            {"C0010", AppResources.ProductionTypePO},
                            {"C0011", AppResources.ProductionTypeHatchL},
                            {"C0012", AppResources.ProductionTypeHatchM},
                            {"C0013", AppResources.ProductionTypeHatchLM},
                            {"C0014", AppResources.ProductionTypeNone},
                            {"", AppResources.LabelUnknown},
                        };
            
                // Block C0015 to C0028: C0018 = 15 + 3 gives ProductionTypeVL, and C0028 = 15 + 13
                // gives ProductionTypeNone.
                case "DUCK":
                    return
                        new Dictionary<string, string>()
                        {
                            {"C0015", AppResources.ProductionTypeSE},
                            {"C0016", AppResources.ProductionTypeSV},
                            {"C0017", AppResources.ProductionTypeSO},
                            {"C0018", AppResources.ProductionTypeVL},
                            {"C0019", AppResources.ProductionTypeVV},
                            {"C0020", AppResources.ProductionTypeVOV},
                            {"C0021", AppResources.ProductionTypeVOL},
                            {"C0022", AppResources.ProductionTypePE},
                            {"C0023", AppResources.ProductionTypePV},
                            {"C0024", AppResources.ProductionTypePO},
                            {"C0025", AppResources.ProductionTypeHatchL},
                            {"C0026", AppResources.ProductionTypeHatchM},
                            {"C0027", AppResources.ProductionTypeHatchLM},
                            {"C0028", AppResources.ProductionTypeNone},
                            {"", AppResources.LabelUnknown}
                        };
            
                // Block C0085 to C0098. Blocks are not numbered in the order of the cases, because
                // C0029 to C0084 belong to GSE, GFWL, PRTG and PHST further down. Here C0092 = 85
                // + 7 gives ProductionTypePE.
                case "PGN":
                    return
                        new Dictionary<string, string>()
                        {
                            {"C0085", AppResources.ProductionTypeSE},
                            {"C0086", AppResources.ProductionTypeSV},
                            {"C0087", AppResources.ProductionTypeSO},
                            {"C0088", AppResources.ProductionTypeVL},
                            {"C0089", AppResources.ProductionTypeVV},
                            {"C0090", AppResources.ProductionTypeVOV},
                            {"C0091", AppResources.ProductionTypeVOL},
                            {"C0092", AppResources.ProductionTypePE},
                            {"C0093", AppResources.ProductionTypePV},
                            {"C0094", AppResources.ProductionTypePO},
                            {"C0095", AppResources.ProductionTypeHatchL},
                            {"C0096", AppResources.ProductionTypeHatchM},
                            {"C0097", AppResources.ProductionTypeHatchLM},
                            {"C0098", AppResources.ProductionTypeNone},
                            {"", AppResources.LabelUnknown}
                        };
            
                // Block C0029 to C0042, directly after the DUCK block; C0039 = 29 + 10 gives
                // ProductionTypeHatchL.
                case "GSE":
                    return
                        new Dictionary<string, string>()
                        {
                            {"C0029", AppResources.ProductionTypeSE},
                            {"C0030", AppResources.ProductionTypeSV},
                            {"C0031", AppResources.ProductionTypeSO},
                            {"C0032", AppResources.ProductionTypeVL},
                            {"C0033", AppResources.ProductionTypeVV},
                            {"C0034", AppResources.ProductionTypeVOV},
                            {"C0035", AppResources.ProductionTypeVOL},
                            {"C0036", AppResources.ProductionTypePE},
                            {"C0037", AppResources.ProductionTypePV},
                            {"C0038", AppResources.ProductionTypePO},
                            {"C0039", AppResources.ProductionTypeHatchL},
                            {"C0040", AppResources.ProductionTypeHatchM},
                            {"C0041", AppResources.ProductionTypeHatchLM},
                            {"C0042", AppResources.ProductionTypeNone},
                            {"", AppResources.LabelUnknown}
                        };
            
                // Block C0099 to C0112, directly after the PGN block; C0112 = 99 + 13 gives
                // ProductionTypeNone.
                case "QL":
                    return
                        new Dictionary<string, string>()
                        {
                            {"C0099", AppResources.ProductionTypeSE},
                            {"C0100", AppResources.ProductionTypeSV},
                            {"C0101", AppResources.ProductionTypeSO},
                            {"C0102", AppResources.ProductionTypeVL},
                            {"C0103", AppResources.ProductionTypeVV},
                            {"C0104", AppResources.ProductionTypeVOV},
                            {"C0105", AppResources.ProductionTypeVOL},
                            {"C0106", AppResources.ProductionTypePE},
                            {"C0107", AppResources.ProductionTypePV},
                            {"C0108", AppResources.ProductionTypePO},
                            {"C0109", AppResources.ProductionTypeHatchL},
                            {"C0110", AppResources.ProductionTypeHatchM},
                            {"C0111", AppResources.ProductionTypeHatchLM},
                            {"C0112", AppResources.ProductionTypeNone},
                            {"", AppResources.LabelUnknown}
                        };
            
                // Block C0071 to C0084. C0078 is listed between C0074 and C0075, yet it sits at
                // offset 7 from C0071 and carries PE like every other offset 7, so lookups are
                // unaffected; Dictionary does not promise any enumeration order in any case.
                case "PHST":
                    return
                        new Dictionary<string, string>()
                        {
                            {"C0071", AppResources.ProductionTypeSE},
                            {"C0072", AppResources.ProductionTypeSV},
                            {"C0073", AppResources.ProductionTypeSO},
                            {"C0074", AppResources.ProductionTypeVL},
                            {"C0078", AppResources.ProductionTypePE},
                            {"C0075", AppResources.ProductionTypeVV},
                            {"C0076", AppResources.ProductionTypeVOV},
                            {"C0077", AppResources.ProductionTypeVOL},
                            {"C0079", AppResources.ProductionTypePV},
                            {"C0080", AppResources.ProductionTypePO},
                            {"C0081", AppResources.ProductionTypeHatchL},
                            {"C0082", AppResources.ProductionTypeHatchM},
                            {"C0083", AppResources.ProductionTypeHatchLM},
                            {"C0084", AppResources.ProductionTypeNone},
                            {"", AppResources.LabelUnknown}
                        };
            
                // Block C0057 to C0070, directly after the GFWL block; C0061 = 57 + 4 gives
                // ProductionTypeVV.
                case "PRTG":
                    return
                        new Dictionary<string, string>()
                        {
                            {"C0057", AppResources.ProductionTypeSE},
                            {"C0058", AppResources.ProductionTypeSV},
                            {"C0059", AppResources.ProductionTypeSO},
                            {"C0060", AppResources.ProductionTypeVL},
                            {"C0061", AppResources.ProductionTypeVV},
                            {"C0062", AppResources.ProductionTypeVOV},
                            {"C0063", AppResources.ProductionTypeVOL},
                            {"C0064", AppResources.ProductionTypePE},
                            {"C0065", AppResources.ProductionTypePV},
                            {"C0066", AppResources.ProductionTypePO},
                            {"C0067", AppResources.ProductionTypeHatchL},
                            {"C0068", AppResources.ProductionTypeHatchM},
                            {"C0069", AppResources.ProductionTypeHatchLM},
                            {"C0070", AppResources.ProductionTypeNone},
                            {"", AppResources.LabelUnknown}
                        };
            
                // Block C0043 to C0056, directly after the GSE block; C0045 = 43 + 2 gives
                // ProductionTypeSO.
                case "GFWL":
                    return
                        new Dictionary<string, string>()
                        {
                            {"C0043", AppResources.ProductionTypeSE},
                            {"C0044", AppResources.ProductionTypeSV},
                            {"C0045", AppResources.ProductionTypeSO},
                            {"C0046", AppResources.ProductionTypeVL},
                            {"C0047", AppResources.ProductionTypeVV},
                            {"C0048", AppResources.ProductionTypeVOV},
                            {"C0049", AppResources.ProductionTypeVOL},
                            {"C0050", AppResources.ProductionTypePE},
                            {"C0051", AppResources.ProductionTypePV},
                            {"C0052", AppResources.ProductionTypePO},
                            {"C0053", AppResources.ProductionTypeHatchL},
                            {"C0054", AppResources.ProductionTypeHatchM},
                            {"C0055", AppResources.ProductionTypeHatchLM},
                            {"C0056", AppResources.ProductionTypeNone},
                            {"", AppResources.LabelUnknown}
                        };
            
                // Block C0113 to C0126, the highest species block; the default table's codes start
                // right after it at C0127. Here C0116 = 113 + 3 gives ProductionTypeVL.
                case "TRK":
                    return
                        new Dictionary<string, string>()
                        {
                            {"C0113", AppResources.ProductionTypeSE},
                            {"C0114", AppResources.ProductionTypeSV},
                            {"C0115", AppResources.ProductionTypeSO},
                            {"C0116", AppResources.ProductionTypeVL},
                            {"C0117", AppResources.ProductionTypeVV},
                            {"C0118", AppResources.ProductionTypeVOV},
                            {"C0119", AppResources.ProductionTypeVOL},
                            {"C0120", AppResources.ProductionTypePE},
                            {"C0121", AppResources.ProductionTypePV},
                            {"C0122", AppResources.ProductionTypePO},
                            {"C0123", AppResources.ProductionTypeHatchL},
                            {"C0124", AppResources.ProductionTypeHatchM},
                            {"C0125", AppResources.ProductionTypeHatchLM},
                            {"C0126", AppResources.ProductionTypeNone},
                            {"", AppResources.LabelUnknown}
                        };
                // These five types share a one-entry table, so only a blank code resolves and any
                // C-code lookup misses. A new instance is still built on every call, so a caller
                // that adds entries to it does not affect the next call.
                case "SWN":
                case "RSTR":
                case "CHICK":
                case "FCHCK":
                case "SCHCK":
                    return new Dictionary<string, string>()
                    {
                        {"", AppResources.LabelUnknown}
                    };
                
                // Reached for any other string and for null. This table holds species labels
                // rather than production types: C0127 to C0136 map in order to LabelUnknown,
                // LabelPoulet, LabelCanard, LabelOie, LabelPintade, LabelPerdrix, LabelFaisan,
                // LabelPigeon, LabelCaille and LabelDinde, and the blank key is a second route to
                // LabelUnknown. Together with the species blocks, this uses every code from C0001
                // to C0136 exactly once.
                default:
                    return new Dictionary<string, string>()
                    {
                        { "C0127", AppResources.LabelUnknown },
                        { "C0128", AppResources.LabelPoulet },
                        { "C0129", AppResources.LabelCanard },
                        { "C0130", AppResources.LabelOie },
                        { "C0131", AppResources.LabelPintade },
                        { "C0132", AppResources.LabelPerdrix },
                        { "C0133", AppResources.LabelFaisan },
                        { "C0134", AppResources.LabelPigeon },
                        { "C0135", AppResources.LabelCaille },
                        { "C0136", AppResources.LabelDinde },
                        {"", AppResources.LabelUnknown }
                    };
            }
        }
    }
}
