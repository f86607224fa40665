/*
 * Turns enum values into what the UI shows: localized strings, StateVisualAsset records with text,
 * image file and colour, and the next step of a transport. GetUniqueFlags splits a UserType into
 * the declared members it contains. Each mapping is a switch whose default case, or a preset
 * starting value, covers members that have no case of their own.
 */
using System.Collections.Generic;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Models;
using Poulet.Core.Common;

using static SyneRex.CoreShared.Common.Enum.Enumerator;

namespace SyneRex.CoreShared.Common.Extension
{
    public static class EnumExtension
    {

        /// <summary>
        /// Enumerator extension to get UI string
        /// </summary>
        /// <param name="notificationStatus"></param>
        /// <returns></returns>
        public static string ToString(this PouletNotificationStatus notificationStatus)
        {
            // An extension named ToString is never picked by status.ToString(), because the
            // instance method wins, so this mapping is reached only through
            // EnumExtension.ToString(status). WaitingToBeSentToSanitel, WaitingToBeUnload,
            // WaitingToBeSentToTransporter and SentToTransporter have no case and get the unknown
            // label.
            switch (notificationStatus)
            {
                case PouletNotificationStatus.ToBeReviewed:
                    return Localisation.AppResources.LabelWaitingForReview;

                case PouletNotificationStatus.Unknown:
                    return Localisation.AppResources.LabelUnknown;

                case PouletNotificationStatus.ValidSentToSanitel:
                    return Localisation.AppResources.LabelSent;

                case PouletNotificationStatus.NotValid:
                    return Localisation.AppResources.GenericError;

                default:
                    return Localisation.AppResources.LabelUnknown;
            }
        }

        /// <summary>
        /// Enumerator extension to get UI string
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string ToUiString(this SerialBluetoothError input)
        {
            // Only the first five errors have their own text; Disabled, PairedDeviceListEmpty,
            // SocketClosedOrBroken and SocketIsNull get the generic error text.
            switch (input)
            {
                case SerialBluetoothError.NoAdapter:
                    return Localisation.AppResources.AlertBluetoothSerialErrorNoAdapter;

                case SerialBluetoothError.AdapterIsDisabled:
                    return Localisation.AppResources.AlertBluetoothSerialErrorAdapterDisabled;

                case SerialBluetoothError.NoDeviceFound:
                    return Localisation.AppResources.AlertBluetoothSerialErrorNoDeviceFound;

                case SerialBluetoothError.DeviceNotInRangeOrTurnedOff:
                    return Localisation.AppResources.AlertBluetoothSerialErrorDeviceNotInRangeOrTurnedOff;

                case SerialBluetoothError.ConnectionError:
                    return Localisation.AppResources.AlertBluetoothSerialErrorConnectionError;

                default:
                    return Localisation.AppResources.GenericError;
            }
        }

        /// <summary>
        /// Enumerator extension to get UI string
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string ToUiString(this SerialBluetoothState input)
        {
            // Acquiring, Ready and Shutdown have no case and show as unknown.
            switch (input)
            {
                case SerialBluetoothState.Disabled:
                    return Localisation.AppResources.LabelBluetoothSerialStateDisabled;

                case SerialBluetoothState.Enabled:
                    return Localisation.AppResources.LabelBluetoothSerialStateEnabled;

                case SerialBluetoothState.Connected:
                    return Localisation.AppResources.LabelBluetoothSerialStateConnected;

                case SerialBluetoothState.Listening:
                    return Localisation.AppResources.LabelBluetoothSerialStateListening;

                default:
                    return Localisation.AppResources.LabelUnknown;
            }
        }

        /// <summary>
        /// Enumerator extension to get UI string
        /// </summary>
        /// <param name="input"></param>
        /// <param name="dealType"></param>
        /// <returns></returns>
        public static StateVisualAsset GetStateVisualAsset(this DealState input, DealType? dealType = null)
        {
            // The error visual is the default, and every state not changed below returns it, for
            // example TransportError (8).
            StateVisualAsset stateVisual = new StateVisualAsset
            {
                Text = Localisation.AppResources.TransportStatusError,
                Image = "notok.png",
                Color = NegoTransStyles.Red
            };

            // Only exact Unknown (1) and Created (2) match here; combined values are decided by
            // the bit tests that follow.
            switch (input)
            {
                case DealState.Unknown:

                    stateVisual.Text = Localisation.AppResources.LabelUnknown;
                    stateVisual.Image = "unknown.png";
                    stateVisual.Color = NegoTransStyles.Gray;
                    break;

                case DealState.Created:

                    stateVisual.Text = null;
                    stateVisual.Image = "storeblue.png";
                    stateVisual.Color = NegoTransStyles.Blue;
                    break;
            }

            // Registered is 3, so this test is true only for values with both bit 1 and bit 2
            // set, and it overrides the switch result for them.
            if ((input & DealState.Registered) == DealState.Registered)
            {
                stateVisual.Text = null;
                stateVisual.Image = "waitingbluegreen.png";
                stateVisual.Color = NegoTransStyles.BlueGreen;
            }
            else if (input.HasFlag(DealState.Over))
            {
                stateVisual.Text = null;
                stateVisual.Image = "ok.png";
                stateVisual.Color = NegoTransStyles.Green;
            }

            // A null Text marks the Created, Registered and Over visuals. These get a deal label,
            // checked in the order transport request, purchase, sale, so Sale|Purchase reads as a
            // purchase. With no dealType, or with none of those bits, Text stays null.
            if (stateVisual.Text == null && dealType != null)
            {
                if (dealType.Value.HasFlag(DealType.TransportRequest))
                {
                    stateVisual.Text = Localisation.AppResources.MenuDemandeTransport;
                }
                else if (dealType.Value.HasFlag(DealType.Purchase))
                {
                    stateVisual.Text = Localisation.AppResources.LabelAchat;
                }
                else if (dealType.Value.HasFlag(DealType.Sale))
                {
                    stateVisual.Text = Localisation.AppResources.LabelVente;
                }
            }

            return stateVisual;
        }

        /// <summary>
        /// Steps from Planned to Loading to UnLoading to Over, skipping OnTheRoad. OnTheRoad, Over,
        /// Error and Unknown all return Unknown, so Over is the last step.
        /// </summary>
        public static TransportState GetNextTransportState(this TransportState currentState)
        {
            switch (currentState)
            {
                case TransportState.Unknown:
                    return TransportState.Unknown;

                case TransportState.Planned:
                    return TransportState.Loading;

                case TransportState.Loading:
                    return TransportState.UnLoading;

                case TransportState.UnLoading:
                    return TransportState.Over;

                default:
                    return TransportState.Unknown;
            }
        }

        /// <summary>
        /// Enumerator extension to get UI string
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static StateVisualAsset GetStateVisualAsset(this TransportState input)
        {
            // Every TransportState member has a case below, so this error visual comes back
            // unchanged only for a value outside the enum.
            StateVisualAsset stateVisual = new StateVisualAsset
            {
                Text = Localisation.AppResources.TransportStatusError,
                Image = "notok.png",
                Color = NegoTransStyles.Red
            };

            switch (input)
            {
                case TransportState.Unknown:

                    stateVisual.Text = Localisation.AppResources.TransportStatusUnknown;
                    stateVisual.Image = "unknown.png";
                    stateVisual.Color = NegoTransStyles.Gray;
                    break;

                case TransportState.Planned:

                    stateVisual.Text = Localisation.AppResources.TransportStatusPlanned;
                    stateVisual.Image = "planned.png";
                    stateVisual.Color = NegoTransStyles.Orange;
                    break;

                case TransportState.Loading:

                    stateVisual.Text = Localisation.AppResources.TransportStatusLoading;
                    stateVisual.Image = "stateloading.png";
                    stateVisual.Color = NegoTransStyles.Blue;
                    break;

                case TransportState.OnTheRoad:

                    stateVisual.Text = Localisation.AppResources.TransportStatusOnTheRoad;
                    stateVisual.Image = "ontheroad.png";
                    stateVisual.Color = NegoTransStyles.Violet;
                    break;

                case TransportState.UnLoading:

                    stateVisual.Text = Localisation.AppResources.TransportStatusUnLoading;
                    stateVisual.Image = "stateunloading.png";
                    stateVisual.Color = NegoTransStyles.BlueGreen;
                    break;

                case TransportState.Over:

                    stateVisual.Text = Localisation.AppResources.TransportStatusOver;
                    stateVisual.Image = "ok.png";
                    stateVisual.Color = NegoTransStyles.Green;
                    break;

                case TransportState.Error:

                    // Repeats the defaults so that Error is handled by name and not only by the
                    // starting value.
                    stateVisual.Text = Localisation.AppResources.TransportStatusError;
                    stateVisual.Image = "notok.png";
                    stateVisual.Color = NegoTransStyles.Red;
                    break;
            }

            return stateVisual;
        }

        /// <summary>
        /// Retrieve all applied flags to an enum. E.g. (UserType.ANY) will return a list containing <see cref="UserType.FARM"/>,
        /// <see cref="UserType.DEALR"/>, <see cref="UserType.DLRFC"/>, <see cref="UserType.SLGHS"/>, <see cref="UserType.TRNS"/> ...
        /// </summary>
        /// <param name="flags"></param>
        /// <returns></returns>
        public static IEnumerable<UserType> GetUniqueFlags(this UserType flags)
        {
            // Checks every declared UserType value with HasFlag, so composites come back too. A
            // value holding bits 24 and 25 yields Abattoirs. FARM|DEALR yields FARM and DEALR but
            // not IMPORTANT, which needs all five of its bits. Enum.GetValues sorts by unsigned
            // magnitude, so results come in that order.
            foreach (System.Enum value in System.Enum.GetValues(flags.GetType()))
                if (flags.HasFlag(value))
                    yield return (UserType)(object)value;
        }

        public static string ToUIString(this Sexe sexe)
        {
            // Male and Femelle put a sex symbol and a space before the localized word; Unknown and
            // any other value get the unknown label.
            switch (sexe)
            {
                case Sexe.Unknown:
                    return Localisation.AppResources.LabelUnknown;

                case Sexe.Male:
                    return "♂ " + Localisation.AppResources.SexeMale;

                case Sexe.Femelle:
                    return "♀ " + Localisation.AppResources.SexeFemale;

                default:
                    return Localisation.AppResources.LabelUnknown;
            }
        }

        public static string ToUIStringAge(this Age age)
        {
            // Gives one localized label per Age member, in the same order as GetAge; values
            // outside the enum get the unknown label.
            switch (age)
            {
                case Age.Zero:
                    return Localisation.AppResources.LabelZero;

                case Age.UnMois:
                    return Localisation.AppResources.LabelUnMois;

                case Age.SixMois:
                    return Localisation.AppResources.LabelSixMois;

                case Age.UnAn:
                    return Localisation.AppResources.LabelUnAn;

                case Age.TroisAns:
                    return Localisation.AppResources.LabelTroisAns;

                case Age.SixAns:
                    return Localisation.AppResources.LabelSixAns;

                case Age.DixAns:
                    return Localisation.AppResources.LabelDixAns;

                case Age.QuinzeAns:
                    return Localisation.AppResources.LabelQuinzeAns;

                case Age.QuinzePlus:
                    return Localisation.AppResources.LabelQuinzePlus;

                default:
                    return Localisation.AppResources.LabelUnknown;
            }
        }

    }

}
