/*
 * Wraps a NewsItem for a detail page; the title comes from the item, or is null when no item is
 * given.
 */
using SOLDETRO.Models;

namespace SOLDETRO.ViewModels
{
    public class NewsDetailViewModel : BaseViewModel
    {
        public NewsItem Item { get; set; }
        public NewsDetailViewModel(NewsItem item = null)
        {
            Title = item?.Title;
            Item = item;
        }
    }
}
