/*
 * A dialogue that adds nothing to DialogueBase.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
    public class LayoutBackGroundDialogueControl : DialogueBase
    {

    }
}
