/*
 * An empty MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;

namespace zaltanix.game.ui
{
    public class RemoveItemSlotWidget : MonoBehaviour
    {
        



    }
}
