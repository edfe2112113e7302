/*
 * Describes one navigation or menu entry. It records the page and user groups the entry belongs
 * to, its titles, order, icon and image, what activating it does as a MasterPageItemType, and a
 * target System.Type.
 */
using System;
using Microsoft.Maui.Graphics;

namespace SOLDETRO.Models
{
    /// <summary>
    /// Values are implicit and follow declaration order, with GA4 as 0 and Partager as 7, so adding
    /// a member in the middle renumbers the ones after it.
    /// </summary>
    public enum MasterPageItemType
    {
        GA4,
        NavigatePage,
        NavigatePageTab,
        NavigatePageModal,
        Quitter,
        Ouvrir,
        Télécharger,
        Partager
    }
    public class MasterPageItem
    {
        public int Id { get; set; }
        public PageId PageId { get; set; }
        public TypeUser user_groups { get; set; }
        public string Title { get; set; }
        public string Title_menu { get; set; }
        public string Title_ga4 { get; set; }
        public int Ordre { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
        public string Image { get; set; }
        public string  Notif { get; set; }
        public string FontSize { get; set; }
        public MasterPageItemType ActionType { get; set; }
        public Type TargetType { get; set; }
    }
}
