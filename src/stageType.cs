/*
 * Internship kinds Ouvrier, Technicien and Ingénieur, valued 0, 1 and 2.
 */
namespace SOLDETRO;
using System;
[Flags]
public  enum stageType
{
    Ouvrier=0, 
    Technicien=1,        
    Ingénieur=2
}
