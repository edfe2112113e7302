/*
 * Collects a new item from the user and hands it to other parts of the app by message. The
 * constructor seeds Item with placeholder text and binds the page to itself. Save sends the item
 * on the "AddItem" token and closes the modal. Cancel closes the modal without sending anything.
 */
using System;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using System.ComponentModel;
using Microsoft.Maui.Controls;
using SOLDETRO.Models;

namespace SOLDETRO.Views
{
    [DesignTimeVisible(false)]
    public partial class NewItemPage : ContentPage
    {
        public Item Item { get; set; }

        public NewItemPage()
        {
            InitializeComponent();

            Item = new Item
            {
                Text = "Item name",
                Description = "This is an item description."
            };

            // The page itself is the binding source, so XAML binding paths start at the Item
            // property.
            BindingContext = this;
        }

        private async void Save_Clicked(object sender, EventArgs e)
        {
            // Only recipients registered with the "AddItem" token receive this Item instance.
            WeakReferenceMessenger.Default.Send(new ValueChangedMessage<Item>(Item), "AddItem");
            await Navigation.PopModalAsync();
        }

        private async void Cancel_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
