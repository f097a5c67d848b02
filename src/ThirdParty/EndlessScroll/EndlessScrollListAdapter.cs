/*
 * Supplies items to an endless scroll list: the item count, creating a view holder, and enabling,
 * filling by position, or disabling that holder.
 */
using UnityEngine;

namespace ThirdParty.EndlessScroll
{
public abstract class EndlessScrollListAdapter
    {
        public abstract int GetItemsCount();
        public abstract Transform CreateViewHolder(UIScrollView scrollView, GameObject root);
        public abstract void EnableView(Transform viewHolder);
        public abstract void UpdateView(Transform viewHolder, int position);
        public abstract void DisableView(Transform viewHolder);
    }
}
