/*
 * Keeps the page state for a list of FakturaItem records on top of the shared document page state:
 * a full list, a filtered list and one selected item. Only the selection raises a property change
 * notification, through the inherited OnPropertyChanged. The two lists report changes through
 * their own collection events instead.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Text.Json;
using PRITENIX.DATA;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Notifications;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Grids;
using System.Reflection.Metadata;
using PRITENIX;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Syncfusion.Blazor.Spinner;
using Microsoft.JSInterop;
using System.Diagnostics.CodeAnalysis;
using Syncfusion.Blazor.Cards;
using Welrovel;
using Microsoft.Extensions.Primitives;
using System.Net.Mail;
using Syncfusion.Blazor.Calendars;
using Microsoft.AspNetCore.SignalR.Client;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
#pragma warning disable CS8618 // Non-nullable property must contain a non-null value when exiting constructor. Consider declaring as nullable.
namespace PRITENIX.DATA
{
    public class DATA_Page_Faktury_State : DATA_Page_default_document_State, IPage_Faktury_State
    {
        public ObservableCollection<FakturaItem> LIST_Items { get; set; } = new ObservableCollection<FakturaItem>();
        /// <summary>
        /// Both lists start empty and have public setters. Replacing a whole collection raises no
        /// property notification, so bound views only see Add, Remove and Clear made on the
        /// existing instance.
        /// </summary>
        public ObservableCollection<FakturaItem> LIST_FilteredItems { get; set; } = new ObservableCollection<FakturaItem>();


        /// <summary>
        /// There is no initializer, so this is null until something assigns it.
        /// </summary>
        public string DismissedInfoSignature { get; set; }

        private FakturaItem _SELECTED_Item;
        public FakturaItem SELECTED_Item
        {
            get => _SELECTED_Item;
            set
            {
                // Assigning the item that is already selected skips the notification.
                if (_SELECTED_Item != value)
                {
                    _SELECTED_Item = value;
                    OnPropertyChanged(nameof(SELECTED_Item));
                }
            }
        }
    }
}
