/*
 * A request template: its names, title, field list and IdCount string.
 */
namespace SOLDETRO;
public struct  ModelDemande
{
        public string id;
        public string Name;
        public string Titre;
        public List <Field> Fields ;
        public string IdCount;

}
