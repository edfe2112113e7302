/*
 * Backs the main menu list with an ObservableCollection of MasterPageItem that views bind to. The
 * collection is filled either directly through SetItems or by LoadItemsCommand, which copies
 * Tools.UserMenuItems. IsBusy and IsRefreshing drive the refresh indicator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using SOLDETRO.Models;
using SOLDETRO.Services;
using SOLDETRO.Views;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace SOLDETRO.ViewModels
{
    public class ItemsViewModel : BaseViewModel
    {
        public ObservableCollection<MasterPageItem> Items { get; private set; } = new ObservableCollection<MasterPageItem>();
        public ICommand LoadItemsCommand { get; }

        bool isRefreshing;
        bool isBusy;
        /// <summary>
        /// Both setters raise PropertyChanged only when the value actually changes, so repeated
        /// assignments do not trigger redundant UI updates.
        /// </summary>
        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set
            {
                if (isRefreshing != value)
                {
                    isRefreshing = value;
                    OnPropertyChanged(nameof(IsRefreshing));
                }
            }
        }
        
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                if (isBusy != value)
                {
                    isBusy = value;
                    OnPropertyChanged(nameof(IsBusy));
                }
            }
        }

        public ItemsViewModel()
        {
            Title = "Menu principal";

            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
        }
        /// <summary>
        /// The existing collection is cleared and refilled rather than replaced, so bindings to
        /// Items keep working.
        /// </summary>
        public void SetItems(IEnumerable<MasterPageItem> items)
        {
            Items.Clear();
            foreach (MasterPageItem item in items)
                Items.Add(item);
        }
        async Task ExecuteLoadItemsCommand()
        {
            // A load already running causes later calls to return at once, so two loads never fill
            // the list at the same time.
            if (IsBusy)
                return;

            IsBusy = true;
            IsRefreshing = true;

            try
            {
                Items.Clear();
                // A null menu source leaves the list empty after the Clear. Exceptions are
                // swallowed, and the finally block always resets both flags so the refresh
                // indicator stops.
                var items = Tools.UserMenuItems;
                if(items != null)
                    foreach (var item in items)
                        Items.Add(item);
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
                IsRefreshing = false;
            }
        }
    }
}
