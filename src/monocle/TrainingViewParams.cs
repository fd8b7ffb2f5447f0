/*
 * View parameters: a filtered card list with its current index, the chosen card ID, and an
 * optional completion callback that takes a string.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    public class TrainingViewParams : IViewParams
    {
        public int currentListIndex = 0;
        public List<string> filteredCardList = new List<string>();
        public string cardID;
        public Action<string> OnCardTrainingComplete = null;
    }
}
