/*
 * Holds one selectable modifier with its chosen count, its upper limit and the id of the modifier
 * group it belongs to.
 */
using System;

namespace Plugin.SailPlay.App.Models
{
    /// <summary>
    /// Модификатор, выбираемый для продукта
    /// </summary>
    public class SelectedModifierItem
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public int Count { get; set; }
        public int MaxCount { get; set; }
        public Guid ModifierGroup { get; set; }
    }
}
