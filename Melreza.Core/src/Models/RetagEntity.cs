/*
 * Models a retag notification and the list rows used to choose the tag type for each eartag.
 * RetagEntity is the stored request and extends SanitraceNotification with operator details and a
 * tag list. RetagBoucleListItem wraps each tag for a bound list; flipping its BoucleSwitch
 * rewrites its TypeBoucle's Code and Label and recolours the row. TypeBoucle raises
 * PropertyChanged for Label, so bound text follows the switch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Models;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Melreza.Core.Models.Notification;
using SQLite;

namespace Melreza.Core.Models
{
    [Table("RetagEntity")]
    public class RetagEntity : SanitraceNotification, IHasPrimaryKey<Guid>
    {
        public string RoleOperateur { get; set; }
        public string NumeroOperateur { get; set; }
        public string Facility { get; set; }
        public string Login { get; set; }
        public string NumeroTroupeau { get; set; }
        public string CoordoneFacturation { get; set; }
        public string type_retag { get; set; }

        /// <summary>
        /// The tag list is not a column; only BoucleJson is stored, so the list has to be written
        /// to and rebuilt from that string outside this class.
        /// </summary>
        [Ignore] public List<RetagBoucle> Boucle { get; set; }

        public string BoucleJson { get; set; }

        public string OperatorNumber { get; set; }

        /// <summary>
        /// The initializer gives every new instance its own key; SQLite-net overwrites it when it
        /// loads a row.
        /// </summary>
        [PrimaryKey] public Guid Id { get; set; } = Guid.NewGuid();

        public Enumerator.NotificationStatus NotificationStatus { get; set; }

        public string NotificationId { get; set; }

        public bool ConditionTwoBoucleAccepted { get; set; }
    }

    /// <summary>
    /// A tag number paired with its tag type; RetagBoucleListItem adds the list-row state on top.
    /// </summary>
    public class RetagBoucle
    {
        public string NumeroBoucle { get; set; }
        public TypeBoucle TypeBoucle { get; set; }
    }

    public class RetagBoucleListItem : RetagBoucle, INotifyPropertyChanged
    {
        private bool _boucleSwitch;
        private Color _itemBackgroundColor;
        /// <summary>
        /// A plain field, not a notifying property: it selects which pair of codes BoucleSwitch
        /// chooses between, so it must be set before the switch is flipped.
        /// </summary>
        public bool TwoBoucle;

        public event PropertyChangedEventHandler PropertyChanged;

        public Color ItemBackgroundColor
        {
            get => _itemBackgroundColor;
            set
            {
                if (_itemBackgroundColor != value)
                {
                    _itemBackgroundColor = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The body runs only when the value changes, so setting false on a new item, which already
        /// holds false, leaves TypeBoucle and the colour untouched. TypeBoucle must be non-null
        /// before any change, since its Code and Label are written in place.
        /// </summary>
        public bool BoucleSwitch
        {
            get => _boucleSwitch;
            set
            {
                if (_boucleSwitch != value)
                {
                    _boucleSwitch = value;
                    // With two tags, on gives BOUCLE_RETAG_MELREZA_CERISE and off gives
                    // BOUCLE_RETAG_MELREZA_ELEC_CERISE; with one tag the mapping is reversed.
                    if (TwoBoucle)
                    {
                        if (value)
                        {
                            TypeBoucle.Code = "BOUCLE_RETAG_MELREZA_CERISE";
                            TypeBoucle.Label = AppResources.RetagLabelTypeBoucle2Classic;
                        }
                        else
                        {
                            TypeBoucle.Code = "BOUCLE_RETAG_MELREZA_ELEC_CERISE";
                            TypeBoucle.Label = AppResources.RetagLabelTypeBoucle1Classic1Elec;
                        }
                    }
                    else if (value)
                    {
                        TypeBoucle.Code = "BOUCLE_RETAG_MELREZA_ELEC_CERISE";
                        TypeBoucle.Label = AppResources.RetagLabelTypeBoucleElec;
                    }
                    else
                    {
                        TypeBoucle.Code = "BOUCLE_RETAG_MELREZA_CERISE";
                        TypeBoucle.Label = AppResources.RetagLabelTypeBoucleClassic;
                    }

                    // The colour follows the code just written. For either tag count, the
                    // switch-on state gets a yellow (DarkYellow on odd rows, LightYellow on even
                    // rows) and the off state gets LightGray or MainBgColor; for example,
                    // TwoBoucle true with the switch on, on an odd row, gives DarkYellow.
                    if (!Even)
                    {
                        if (TwoBoucle && TypeBoucle.Code == "BOUCLE_RETAG_MELREZA_CERISE")
                        {
                            ItemBackgroundColor = Theme.DarkYellow;
                        }
                        else if (TwoBoucle && TypeBoucle.Code == "BOUCLE_RETAG_MELREZA_ELEC_CERISE")
                        {
                            ItemBackgroundColor = Theme.LightGray;
                        }
                        else if (TypeBoucle.Code == "BOUCLE_RETAG_MELREZA_ELEC_CERISE")
                        {
                            ItemBackgroundColor = Theme.DarkYellow;
                        }
                        else
                        {
                            ItemBackgroundColor = Theme.LightGray;
                        }
                    }
                    else
                    {
                        if (TwoBoucle && TypeBoucle.Code == "BOUCLE_RETAG_MELREZA_CERISE")
                        {
                            ItemBackgroundColor = Theme.LightYellow;
                        }
                        else if (TwoBoucle && TypeBoucle.Code == "BOUCLE_RETAG_MELREZA_ELEC_CERISE")
                        {
                            ItemBackgroundColor = Theme.MainBgColor;
                        }
                        else if (TypeBoucle.Code == "BOUCLE_RETAG_MELREZA_ELEC_CERISE")
                        {
                            ItemBackgroundColor = Theme.LightYellow;
                        }
                        else
                        {
                            ItemBackgroundColor = Theme.MainBgColor;
                        }
                    }

                    // Raised after the colour has been set, so listeners see the new switch value
                    // with the colour already in place.
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Read only when BoucleSwitch changes; changing Even later does not recolour the row until
        /// the switch flips again.
        /// </summary>
        public bool Even { get; internal set; }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// The tag type shown in the list; Label notifies on change but Code does not, so bindings to
    /// Code will not refresh.
    /// </summary>
    public class TypeBoucle : INotifyPropertyChanged
    {
        private string _label;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Label
        {
            get => _label;
            set
            {
                if (_label != value)
                {
                    _label = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Returns a new object with the same Label and Code and no subscribers, so later changes
        /// to the copy do not reach the original.
        /// </summary>
        internal TypeBoucle Clone()
        {
            return new TypeBoucle {Label = this.Label, Code = this.Code};
        }

        public string Code { get; set; }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
