/*
 * Pairs an OpenXml Wordprocessing FieldData element with a new file name.
 */
namespace SOLDETRO;
using DocumentFormat.OpenXml.Wordprocessing;

public struct Fichier
{
    public FieldData Data;
    public string New_Name;
}
