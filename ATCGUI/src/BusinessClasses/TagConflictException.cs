/*
 * Exception carrying the ids of tools whose tags conflict and the responsible employee; it sets no
 * message and keeps the list exactly as passed.
 */
using System;
using System.Collections.Generic;

namespace ATCGUI.BusinessClasses
{
    public class TagConflictException : Exception
    {
        public List<int> ConflictToolIds;
        public int ResponsibleEmployeeId;

        public TagConflictException(List<int> conflictIds, int responsibleEmployeeId)
        {
            ConflictToolIds = conflictIds;
            ResponsibleEmployeeId = responsibleEmployeeId;
        }
    }
}
