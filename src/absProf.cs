/*
 * A teacher's teaching absences, surveillance absences and leave, each as a list.
 */
using SOLDETRO.Models;

namespace SOLDETRO;

public struct absProf
{
    public List <AbSEnsItem> Ens;
    public List <AbSSurvItem> Survs;
    public List <CongeItem> Conges;
}
