/*
 * Lets the user pick how many of each modifier in one group to add to a new order item, within
 * per-item and group limits. The constructor copies the group's limits and items into bindable
 * SelectedModifierItem entries, with counts starting at each item's default amount. Add, remove
 * and clear change counts, recompute SelectedModifiers as their sum, and replace the collection so
 * bound views re-read it. Accept looks up each counted modifier through the operation service and
 * adds it to the given order item in the edit session.
 */
using Plugin.SailPlay.App.Models;
using Plugin.SailPlay.App.Wpf.Base;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Plugin.SailPlay.App.Wpf.Models
{
    /// <summary>
    /// Представляет модель выбора модификаторов продукта
    /// </summary>
    public class SelectModifierProductModel : BaseModel
    {
        private readonly IEditSession _editSession;
        private readonly INewOrderProductItemStub _product;
        private readonly IOperationService _operationService;
        private readonly IOrder _order;
        /// <summary>
        /// Starts at 1 before any constructor runs; both constructors assign it again.
        /// </summary>
        private int _maxModifiers = 1;
        private ObservableCollection<SelectedModifierItem> _modifiersItems;
        private int _selectedModifiers;
        private int _minModifiers;
        private string _productName;


        public ObservableCollection<SelectedModifierItem> ModifiersItems
        {
            get => _modifiersItems;
            set
            {
                _modifiersItems = value;
                OnPropertyChanged(nameof(ModifiersItems));
            }
        }
        public int MaxModifiers
        {
            get => _maxModifiers;
            set
            {
                _maxModifiers = value;
                OnPropertyChanged(nameof(MaxModifiers));
            }
        }
        public int SelectedModifiers
        {
            get => _selectedModifiers;
            set
            {
                _selectedModifiers = value;
                OnPropertyChanged(nameof(SelectedModifiers));
            }
        }
        public int MinModifiers
        {
            get => _minModifiers;
            set
            {
                _minModifiers = value;
                OnPropertyChanged(nameof(MinModifiers));
            }
        }
        public string ProductName
        {
            get => _productName;
            set
            {
                _productName = value;
                OnPropertyChanged(nameof(ProductName));
            }
        }

        /// <summary>
        /// Создает экземпляр класса SelectModifierProductModel
        /// </summary>
        public SelectModifierProductModel()
        {


            // The parameterless constructor fills fixed sample items and limits and leaves the
            // order, product and services null, so AcceptModifierToOrder cannot run on such an
            // instance.
            ModifiersItems = new ObservableCollection<SelectedModifierItem>
            {
                new SelectedModifierItem{Count = 0, Id = Guid.NewGuid(), MaxCount = 1, Name = "Сливки 10%"},
                new SelectedModifierItem{Count = 0, Id = Guid.NewGuid(), MaxCount = 1, Name = "Молоко 5%"},
                new SelectedModifierItem{Count = 0, Id = Guid.NewGuid(), MaxCount = 1, Name = "Молоко 0%"},
                new SelectedModifierItem{Count = 0, Id = Guid.NewGuid(), MaxCount = 1, Name = "Молоко соевое 45%"}
            };

            MaxModifiers = 1;
            MinModifiers = 0;
            ProductName = "Латте карамельный";
        }

        /// <summary>
        /// Создает экземпляр класса SelectModifierProductModel
        /// </summary>
        /// <param name="order">Заказ</param>
        /// <param name="operationService">Сервис операций</param>
        public SelectModifierProductModel(IGroupModifier groupModifier,
                                          INewOrderProductItemStub product,
                                          IOrder order,
                                          Action<Exception> onError,
                                          IEditSession session,
                                          IOperationService operationService)
        {
            _editSession = session;
            _product = product;
            _operationService = operationService;
            _order = order;

            // The displayed name is the modifier group's name, not the product's.
            ProductName = groupModifier.ProductGroup.Name;
            MaxModifiers = groupModifier.MaximumAmount;
            MinModifiers = groupModifier.MinimumAmount;
            
            // Counts start at each item's DefaultAmount, but SelectedModifiers stays 0 until add,
            // remove or clear recomputes it from the counts.
            ModifiersItems = new ObservableCollection<SelectedModifierItem>(groupModifier.Items.Select(s => new SelectedModifierItem
            {
                Id = s.Product.Id,
                Name = s.Product.Name,
                MaxCount = s.MaximumAmount,
                Count = s.DefaultAmount,
                ModifierGroup = groupModifier.ProductGroup.Id
            }).ToList());
        }

        public void ClearModifiers(object obj)
        {
            ModifiersItems.ToList()
                .ForEach(s => s.Count = 0);

            // Replacing the collection raises PropertyChanged for ModifiersItems, which makes
            // bound views read the changed counts again.
            ModifiersItems = new ObservableCollection<SelectedModifierItem>(ModifiersItems);
            SelectedModifiers = ModifiersItems.Sum(s => s.Count);
        }

        public void AcceptModifierToOrder(object obj)
        {
            // The command parameter must be the dialog window; any other object makes this a
            // no-op.
            var window = obj as Window;

            if (window is null)
            {
                return;
            }

            // With no item counted above zero, nothing is added and the window stays open.
            var currentItems = ModifiersItems.Where(q => q.Count > 0).ToList();

            foreach (var item in currentItems)
            {
                var product = _operationService.GetProductById(item.Id);
                var modifierGroup = _operationService.GetProductGroupById(item.ModifierGroup);

                // Each modifier is added with its chosen count under its own group, attached to
                // the product item held in _product.
                _editSession.AddOrderModifierItem(item.Count, product, modifierGroup, _order, _product);
                window.Close();
            }
        }

        public void AddModifier(object modifierId)
        {
            // If parsing fails, id stays Guid.Empty, no item matches, and the condition below is
            // false.
            Guid.TryParse(modifierId.ToString(), out Guid id);

            var currentItem = ModifiersItems.FirstOrDefault(q => q.Id == id);

            // A null item makes the lifted comparison false. Otherwise both limits must hold; for
            // example, with MaxModifiers 1 and one item already at 1, the total is 1 and further
            // adds are refused.
            if (currentItem?.Count < currentItem?.MaxCount && SelectedModifiers < MaxModifiers)
            {
                currentItem.Count++;
                SelectedModifiers = ModifiersItems.Sum(s => s.Count);

                // Replaced only when a count changed, so a refused add leaves bindings untouched.
                ModifiersItems = new ObservableCollection<SelectedModifierItem>(ModifiersItems);
            }
        }

        public void RemoveModifier(object modifierId)
        {
            Guid.TryParse(modifierId.ToString(), out Guid id);

            var currentItem = ModifiersItems.FirstOrDefault(q => q.Id == id);
            // Decrements the matched item; the total is then recomputed from all counts rather
            // than adjusted by one.
            currentItem.Count--;

            SelectedModifiers = ModifiersItems.Sum(s => s.Count);

            ModifiersItems = new ObservableCollection<SelectedModifierItem>(ModifiersItems);
        }
    }
}
