/*
 * Request states En_cours, Prête and Refusée, numbered 0 to 2.
 */
namespace SOLDETRO;
public enum Demande_Statut { En_cours=0, Prête=1, Refusée=2 }
