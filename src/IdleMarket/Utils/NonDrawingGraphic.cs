/*
 * A UI Graphic that builds an empty mesh and ignores dirty marks, so it draws nothing.
 */
using UnityEngine.UI;

namespace Zaltanix.IdleMarket.Utils
{
    public class NonDrawingGraphic : Graphic
    {
        public override void SetMaterialDirty(){}
        public override void SetVerticesDirty(){}
        protected override void OnPopulateMesh(VertexHelper vh){vh.Clear();}
    }
}
