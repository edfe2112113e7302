/*
 * Data holder for one chat message: author, text, layout values kept as strings, a colour, and the
 * DataTemplate used to render it.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace SOLDETRO.Models
{
    public class ChatItem
    {
        public  string Auteur { get; set; }
        public  string Message { get; set; }
        public  string ColNbre { get; set; }
        public  string HAlign { get; set; }
        public  Color Couleur { get; set; }
        public string Margins { get; set; }
        public DataTemplate template { get; set; }
    }
}
