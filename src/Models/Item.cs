/*
 * Declares three small types: an item with string id, text, notification and description, a class
 * record with an integer id and a name, and a generic class with three type parameters and no
 * members.
 */
using System.Collections.Generic;

namespace SOLDETRO.Models
{
    public class Item
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Notif { get; set; }
        public string Description { get; set; }
    }
    public class Classe
    {
        public int id { get; set; }
        public string name { get; set; }
    }
    public class KeyValuePair<T1, T2, T3> 
    {
    }
}
