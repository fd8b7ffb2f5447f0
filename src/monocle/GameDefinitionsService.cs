/*
 * Empty class with only a parameterless constructor and no state.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
public class GameDefinitionsService
{
    public GameDefinitionsService()
    {
    }
}
}
