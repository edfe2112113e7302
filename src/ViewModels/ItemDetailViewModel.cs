/*
 * Wraps a MasterPageItem for a detail page; the title comes from the item, or is null when no item
 * is given.
 */
using SOLDETRO.Models;

namespace SOLDETRO.ViewModels
{
    public class ItemDetailViewModel : BaseViewModel
    {
        public MasterPageItem Item { get; set; }
        public ItemDetailViewModel(MasterPageItem item = null)
        {
            Title = item?.Title;
            Item = item;
        }
    }
}
