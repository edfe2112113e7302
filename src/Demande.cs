/*
 * An administrative request with its form fields, attached files, status, timestamps and message
 * thread.
 */
namespace SOLDETRO;

using System.Collections.Generic;

public struct Demande
{
    public string id  ;  
    public string modele_id ;  
    public string modele_name ;  
    public string user_id ;  
    public string user_type ;  
    public string content ;  
    public List <Field> flds ;  
    public string file_str ;  
    public Demande_Statut statut ;   
    public DateTime created  ; 
    public DateTime updated ; 
    public DateTime owner_last_visit ; 
    /// <summary>
    /// files holds MAUI FileResult picks, while Fichiers resolves to this namespace's File struct,
    /// which takes precedence over System.IO.File here.
    /// </summary>
    public List <FileResult> files;
    public List <File> Fichiers ; 
    public List <Conversation> Conversations ; 
    public DateTime LastMsgFromGestDate ; 
    public string htmlContent;
    public demandeFormat format;
 }

/// <summary>
/// demandeFormat has no value 1, and a default Demande gets ansien because that member is 0.
/// </summary>
public enum demandeFormat { ansien =0,JSON=2}
