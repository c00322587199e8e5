// Stand-in for iikoFront's plug-in API (Resto.Front.Api): only the types and members that Plugin.SailPlay calls.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable
    {
    }

    public static class PluginContext
    {
        public static IOperationService Operations { get; set; }
        public static HostLog Log { get; set; }
    }

    public interface IOperationService
    {
        Terminal GetHostTerminal();
        Restaurant GetHostRestaurant();
        IOrder GetOrderById(Guid orderId);
        Product GetProductById(Guid productId);
        ProductGroup GetProductGroupById(Guid productGroupId);
        IEditSession CreateEditSession();
        void SubmitChanges(IEditSession session);
        IDisposable AddButtonToOrderEditScreen(string caption, Action<(IOrder order, IOperationService os, IViewManager vm)> callback);
        IDisposable AddButtonToPluginsMenu(string caption, Action<IViewManager> callback);
    }
}

namespace Resto.Front.Api.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId) => ModuleId = moduleId;
        public int ModuleId { get; }
    }
}

namespace Resto.Front.Api.Data.Common
{
    public class Terminal
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class Restaurant
    {
        public string Name { get; set; }
        public string DepartmentCode { get; set; }
    }
}

namespace Resto.Front.Api.Data.Assortment
{
    public class ProductGroup
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
    }

    public class Product
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
        public List<IGroupModifier> GroupModifiers { get; } = new List<IGroupModifier>();
    }

    public interface IGroupModifier
    {
        ProductGroup ProductGroup { get; }
        int MinimumAmount { get; }
        int MaximumAmount { get; }
        IReadOnlyList<IChildModifierBase> Items { get; }
    }

    public interface IChildModifierBase
    {
        Product Product { get; }
        int DefaultAmount { get; }
        int MaximumAmount { get; }
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public interface IOrder
    {
        Guid Id { get; }
        IReadOnlyDictionary<string, string> PluginData { get; }
    }
}

namespace Resto.Front.Api.Editors
{
    public interface IEditSession
    {
        INewOrderProductItemStub AddOrderProductItem(int amount, Product product, IOrder order);
        void AddOrderModifierItem(int amount, Product product, ProductGroup productGroup, IOrder order, INewOrderProductItemStub productItem);
        void SetOrderPluginData(string key, string value, IOrder order);
    }
}

namespace Resto.Front.Api.Editors.Stubs
{
    public interface INewOrderProductItemStub
    {
    }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        /// <summary>Returns the typed text, or null when the cashier cancels.</summary>
        string ShowKeyboard(string title, string text, int maxLength);
    }
}
