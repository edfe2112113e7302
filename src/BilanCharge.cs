/*
 * Teaching load split by semester: module and replacement lists, with the semester, annual and
 * balance totals held as preformatted strings.
 */
namespace SOLDETRO;
using SOLDETRO.Models;

   public struct BilanCharge
   {
    public List <ChargeItem> modules_sem1;
    public List <ChargeItem> modules_sem2;
    public List <ReplaceItem> reps_sem1;
    public List <ReplaceItem> reps_sem2;
    public string charge_sem1;
    public string charge_sem2;
    public string charge_annuelle;
    public string balance;

   }
