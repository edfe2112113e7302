/*
 * A grade row for display: every value is a string, plus a MAUI Color for the text.
 */
namespace SOLDETRO;

using Microsoft.Maui.Graphics;

public struct eNote
{
    public string note ;
    public string presence ;
    public string nom ;
    public string nce ;
    public string cin ;
    public string statut ;
    public string groupe ;
    public string code;
    public string note_presence ;
    public Color forecolor ;
}
