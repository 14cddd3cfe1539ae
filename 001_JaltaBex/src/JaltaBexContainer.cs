using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JaltaBex
{
    /// <summary>
    /// A node that holds other nodes: it draws them in order, ticks their actions and hands a
    /// touch to the last child first. Children may be removed while it loops over them.
    /// </summary>
    public class JaltaBexContainer : JaltaBexNode
    {
        public List<JaltaBexNode> children = new List<JaltaBexNode>();

        public JaltaBexContainer()
        {
        }

        public void addChild(JaltaBexNode node)
        {
            addChildAt(node, children.Count);
        }

        public void addChildAt(JaltaBexNode node, int index)
        {
            // A node has one parent, so it leaves its old one first.
            if (node.parent != null)
            {
                node.parent.removeChild(node, false);
            }
            children.Insert(index, node);
            node.parent = this;
        }

        public void removeChild(JaltaBexNode node, bool dispose = true)
        {
            if (children.Remove(node))
            {
                node.parent = null;
                if (dispose)
                {
                    node.dispose();
                }
            }
        }

        public void removeAllChildren(bool dispose = true)
        {
            JaltaBexNode[] arr = children.ToArray();
            children.Clear();
            foreach (JaltaBexNode node in arr)
            {
                node.parent = null;
                if (dispose)
                {
                    node.dispose();
                }
            }
        }

        public JaltaBexNode getChildByName(string name)
        {
            foreach (JaltaBexNode node in children)
            {
                if (node.name == name)
                {
                    return node;
                }
            }
            return null;
        }

        public override void updateDraw(SpriteBatch batch)
        {
            if (isVisible == false)
                return;

            updateParamters();
            for (int i = 0; i < children.Count; i++)
            {
                children[i].updateDraw(batch);
            }
        }

        public override void drawMask(SpriteBatch batch)
        {
            updateParamters();
            for (int i = 0; i < children.Count; i++)
            {
                children[i].drawMask(batch);
            }
        }

        public override void drawStencil(SpriteBatch batch)
        {
            if (isVisible == false)
                return;

            updateParamters();
            for (int i = 0; i < children.Count; i++)
            {
                children[i].drawStencil(batch);
            }
        }

        public override void updateAction(GameTime gameTime)
        {
            base.updateAction(gameTime);
            // A child removed by an earlier one in this pass is skipped.
            foreach (JaltaBexNode node in children.ToArray())
            {
                if (node.parent == this)
                {
                    node.updateAction(gameTime);
                }
            }
        }

        public override bool updateTouchEvent(string type, Vector2 pos)
        {
            if (isTouchEnabled == false || isVisible == false)
            {
                return false;
            }
            // The child drawn on top is asked first, and the first one that takes the touch ends
            // the search.
            JaltaBexNode[] arr = children.ToArray();
            for (int i = arr.Length - 1; i >= 0; i--)
            {
                if (arr[i].parent == this && arr[i].updateTouchEvent(type, pos))
                {
                    return true;
                }
            }
            return false;
        }

        public override void dispose()
        {
            removeAllChildren(true);
            base.dispose();
        }
    }
}
