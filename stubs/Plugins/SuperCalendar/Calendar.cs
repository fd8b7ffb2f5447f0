// Stand-in for Paroxe SuperCalendar (date/time picker widget): keeps the chosen date and the selection
// mode; draws nothing.
using UnityEngine;

namespace Paroxe.SuperCalendar
{
    public class Calendar : MonoBehaviour
    {
        public enum SelectionStateType
        {
            Day,
            Time
        }

        public SelectionStateType SelectionState { get; set; }

        public System.DateTime DateTime { get; set; } = System.DateTime.Now;
    }
}
