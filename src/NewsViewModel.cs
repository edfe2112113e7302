/*
 * Backs the news screen: AllNews is the bound list, filled once by LoadInitialNewsAsync and
 * extended by LoadMoreNewsAsync. IsLoadingMore raises change notifications for the view and also
 * blocks repeated load-more calls.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace SOLDETRO {
    public class NewsViewModel : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));

        private bool isLoaded = false;
        private bool isLoadingMore;

        public ObservableCollection<Models.NewsItem> AllNews { get; set; } = new();

        public bool IsLoadingMore {
            get => isLoadingMore;
            set {
                if(isLoadingMore != value) {
                    isLoadingMore = value;
                    OnPropertyChanged(nameof(IsLoadingMore));
                }
            }
        }

        private int page = 0;
        private const int PageSize = 10;

        public async Task LoadInitialNewsAsync() {
            // After the first successful load, later calls return without touching AllNews.
            if(isLoaded)
                return;
            AllNews.Clear();
            var news = Tools.GetNews(Tools.CurrentUser, Tools.NNews, DateTime.Now);
            foreach(var item in news) {
                // Contains uses NewsItem's Equals, so an item that appears twice in the batch is
                // added only once.
                if(!AllNews.Contains(item))
                    AllNews.Add(item);
            }
            isLoaded = true;
        }

        public async Task LoadMoreNewsAsync() {
            // Returns at once while the flag is still set.
            if(IsLoadingMore)
                return;
            IsLoadingMore = true;

            var news = Tools.GetNews(Tools.CurrentUser, Tools.NewNews, Tools.StartDate);
            // The flag is cleared on this early exit too; otherwise every later request would be
            // ignored.
            if(news == null || news.Count == 0) {
                IsLoadingMore = false;
                return;
            }

            // Unlike the initial load, these items are appended without a duplicate check.
            foreach(var item in news) {
                AllNews.Add(item);
            }

            IsLoadingMore = false;
        }
    }
}
