/*
 * Base for task steps; IsOver defaults to true, so a plain step finishes at once.
 */
using UnityEngine;
namespace TaskSys
{
    class TaskAction
    {
        protected TaskAction() { }

        ~TaskAction() { }

        public virtual bool? IsOver() { return true; }
    }
} 
