/*
 * Bindable progress state for a synchronisation run. IsLoading and Text raise PropertyChanged.
 * Percent, Process and Total raise no event of their own; instead each rebuilds Text through
 * SetText, so a view should bind to Text to see their changes. Every setter ignores a value equal
 * to the current one.
 */
using SyneRex.CoreShared.Common;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Common.Extension;
using SyneRex.CoreShared.Helpers;
using SyneRex.CoreShared.Localisation;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using SyneRex.CoreShared.Services;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Melreza.Core.ViewModels
{
    public class LoadingInfo : INotifyPropertyChanged
    {
        private bool _isLoading;
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                if (value != _isLoading)
                {
                    _isLoading = value;
                    OnPropertyChanged(nameof(IsLoading));
                }
            }
        }

        private int _percent;
        public int Percent
        {
            get
            {
                return _percent;
            }
            set
            {
                if (value != _percent)
                {
                    _percent = value;
                    // Only Text's change is announced here; a binding on Percent itself is not
                    // notified.
                    SetText();
                }
            }
        }


        private string _process;
        public string Process
        {
            get
            {
                return _process;
            }
            set
            {
                if (value != _process)
                {
                    _process = value;
                    SetText();
                }
            }
        }

        private int _total;
        public int Total
        {
            get
            {
                return _total;
            }
            set
            {
                if (value != _total)
                {
                    _total = value;
                    SetText();
                }
            }
        }

        private string _text;
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                if (value != _text)
                {
                    _text = value;
                    OnPropertyChanged(nameof(Text));
                }
            }
        }

        private void SetText()
        {
            // With Process set to "Deals", Percent 3 and Total 10, Text becomes the
            // AlertSyncRunning resource followed by "(Deals) 3 / 10". Percent is printed as a raw
            // count, with no % sign.
            if (_process != null)
            {
                Text = $"{AppResources.AlertSyncRunning} ({Process}) {Percent} / {Total}";
            }
            else
            {
                // With Process null, the numbers are left out. Setting Percent or Total before
                // Process therefore shows only the resource text, or an empty string if the
                // resource is null.
                Text = AppResources.AlertSyncRunning ?? "";
            }

        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The callers in this class pass nameof explicitly, so CallerMemberName is only a default
        /// for other callers.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
