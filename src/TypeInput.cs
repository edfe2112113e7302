/*
 * Form input kinds numbered from Texte at 1 through select at 7.
 */
namespace SOLDETRO;
public enum TypeInput
{
    Texte=1,
    checkbox,
    File,
    Label,
    Radio,
    Date,
    select
}
