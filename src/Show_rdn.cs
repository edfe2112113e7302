/*
 * Switches for showing S1, S2 and R notes, and P and R results.
 */
namespace SOLDETRO;
public struct Show_rdn
{
    public bool Show_Notes_S1;
    public bool Show_Notes_S2;
    public bool Show_Notes_R;
    public bool Show_Res_P;
    public bool Show_Res_R;
}
