// Stand-in for the iikoFront host: an in-memory terminal, restaurant, orders, products and modifiers, edit sessions
// whose changes apply on submit, buttons that go away when their subscription is disposed, a log that keeps its
// lines, and a keyboard that reads the cashier's typing from standard input.
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public class OperationService : IOperationService
    {
        public Terminal Terminal { get; } = new Terminal { Id = Guid.NewGuid(), Name = "Касса 1" };
        public Restaurant Restaurant { get; } = new Restaurant { Name = "Ресторан", DepartmentCode = "001" };
        public List<Order> Orders { get; } = new List<Order>();
        public List<Product> Products { get; } = new List<Product>();
        public Dictionary<string, Delegate> Buttons { get; } = new Dictionary<string, Delegate>();

        public Terminal GetHostTerminal() => Terminal;
        public Restaurant GetHostRestaurant() => Restaurant;
        public IOrder GetOrderById(Guid orderId) => Orders.Single(order => order.Id == orderId);
        public Product GetProductById(Guid productId) => Products.Single(product => product.Id == productId);

        /// <summary>
        /// This stub finds only groups that are the ProductGroup of some listed product's group
        /// modifier, and First throws for any other id, whereas iikoFront looks up any product
        /// group in its menu.
        /// </summary>
        public ProductGroup GetProductGroupById(Guid productGroupId) =>
            Products.SelectMany(product => product.GroupModifiers).Select(group => group.ProductGroup).First(group => group.Id == productGroupId);

        public IEditSession CreateEditSession() => new EditSession();

        public void SubmitChanges(IEditSession session)
        {
            foreach (var change in ((EditSession)session).Changes)
                change();
        }

        public IDisposable AddButtonToOrderEditScreen(string caption, Action<(IOrder order, IOperationService os, IViewManager vm)> callback) =>
            AddButton(caption, callback);

        public IDisposable AddButtonToPluginsMenu(string caption, Action<IViewManager> callback) => AddButton(caption, callback);

        private IDisposable AddButton(string caption, Delegate callback)
        {
            Buttons.Add(caption, callback);
            return new Subscription(() => Buttons.Remove(caption));
        }

        private class Subscription : IDisposable
        {
            private readonly Action _dispose;
            public Subscription(Action dispose) => _dispose = dispose;
            public void Dispose() => _dispose();
        }

        private class EditSession : IEditSession
        {
            public List<Action> Changes { get; } = new List<Action>();

            public INewOrderProductItemStub AddOrderProductItem(int amount, Product product, IOrder order)
            {
                var item = new OrderItem { Amount = amount, Product = product };
                Changes.Add(() => ((Order)order).Items.Add(item));
                return item;
            }

            public void AddOrderModifierItem(int amount, Product product, ProductGroup productGroup, IOrder order, INewOrderProductItemStub productItem) =>
                Changes.Add(() => ((OrderItem)productItem).Modifiers.Add(new OrderItem { Amount = amount, Product = product }));

            public void SetOrderPluginData(string key, string value, IOrder order) => Changes.Add(() =>
            {
                if (value == null)
                    ((Order)order).Data.Remove(key);
                else
                    ((Order)order).Data[key] = value;
            });
        }
    }

    public class Order : IOrder
    {
        internal readonly Dictionary<string, string> Data = new Dictionary<string, string>();
        public Guid Id { get; } = Guid.NewGuid();
        public IReadOnlyDictionary<string, string> PluginData => Data;
        public List<OrderItem> Items { get; } = new List<OrderItem>();
    }

    public class OrderItem : INewOrderProductItemStub
    {
        public Product Product { get; set; }
        public int Amount { get; set; }
        public List<OrderItem> Modifiers { get; } = new List<OrderItem>();
    }

    public class GroupModifier : IGroupModifier
    {
        public ProductGroup ProductGroup { get; set; }
        public int MinimumAmount { get; set; }
        public int MaximumAmount { get; set; }
        public List<ChildModifier> Items { get; } = new List<ChildModifier>();
        IReadOnlyList<IChildModifierBase> IGroupModifier.Items => Items;
    }

    public class ChildModifier : IChildModifierBase
    {
        public Product Product { get; set; }
        public int DefaultAmount { get; set; }
        public int MaximumAmount { get; set; }
    }

    public class HostLog
    {
        public List<string> Lines { get; } = new List<string>();
        public void Info(string message) => Lines.Add("INFO " + message);
        public void Warn(string message) => Lines.Add("WARN " + message);
        public void Error(string message) => Lines.Add("ERROR " + message);
        public void Error(string message, Exception exception) => Lines.Add($"ERROR {message} {exception}");
    }

    public class ViewManager : IViewManager
    {
        public string ShowKeyboard(string title, string text, int maxLength)
        {
            Console.Write($"{title} [{text}]: ");
            var typed = Console.ReadLine();
            // This stub cuts text longer than maxLength after it is typed and returns null, which
            // KeyboardHelper treats as a cancel, only when standard input has ended; iikoFront
            // shows its own on-screen keyboard dialog instead.
            return typed?.Length > maxLength ? typed.Substring(0, maxLength) : typed;
        }
    }
}
