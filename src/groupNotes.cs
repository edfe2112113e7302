/*
 * Groups eNote rows under one exam group name.
 */
namespace SOLDETRO;

using System.Collections.Generic;

public  struct groupNotes
{
    public string ExamGroup;
        public List<eNote> ExamNotes;
}
