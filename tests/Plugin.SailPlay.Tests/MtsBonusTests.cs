using System;
using System.Linq;
using Plugin.SailPlay.App.Extensions.Order.Mts;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Wpf.Controls.NotificationBar;
using Plugin.SailPlay.App.Wpf.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Xunit;
using PromocodeStatus = Plugin.SailPlay.App.Helpers.PromocodeHelper.PromocodeStatus;

namespace Plugin.SailPlay.Tests
{
    public class MtsBonusTests : HostTest
    {
        private const string ActiveLink = "https://premium.mts.example/bonus/ACTIVE";
        private const string ExpiredLink = "https://premium.mts.example/bonus/EXPIRED";
        /// <summary>
        /// The test expects the plug-in to store this id on the order after ActiveLink is scanned.
        /// </summary>
        private static readonly Guid ClientId = Guid.Parse("6f1c7a4e-2b0d-4c55-9a1e-3d2f8b7c6a01");
        private readonly Product _bonus = new Product { Id = Guid.Parse("0b9e4d2a-7c31-4f6e-8a5d-1e2f3a4b5c6d"), Name = "Латте" };

        /// <summary>
        /// The bonus product is registered in the host so the plug-in can find it. The first test
        /// checks by reference that this very object ends up on the order.
        /// </summary>
        public MtsBonusTests() => Host.Products.Add(_bonus);

        [Fact]
        public void ActiveLinkPutsClientIdAndBonusProductOnOrder()
        {
            // The error callback is ignored; the outcome is judged only from the order's state.
            var model = new OrderMtsBonusModel(Order.Id, Keyboard, e => { }, Host);
            model.OnBarcodeScanned(ActiveLink);
            Wait(model);

            Assert.Equal(ClientId, Order.GetPremiumClientId());
            Assert.Same(_bonus, Order.Items.Single().Product);
        }

        [Fact]
        public void InactiveLinkLeavesOrderAsItWas()
        {
            var model = new OrderMtsBonusModel(Order.Id, Keyboard, e => { }, Host);
            model.OnBarcodeScanned(ExpiredLink);
            Wait(model);

            Assert.Null(Order.GetPremiumClientId());
            Assert.Empty(Order.Items);
        }

        /// <summary>
        /// Traced through: the expired link gives an Error notification, then SUMMER is applied as
        /// a promo code. The active link then applies premium, removes the stored code and marks
        /// the promo status Disabled. Scanning SUMMER again after that still stores no code.
        /// </summary>
        [Fact]
        public void AnonymousPremiumReplacesPromocodeAndExcludesIt()
        {
            var model = new AnonymousPreferencesModel(Order.Id, Keyboard, e => { }, Host);
            model.OnBarcodeScanned(ExpiredLink);
            Wait(model);
            Assert.Equal(NotificationType.Error, model.NotificationType);

            model.OnBarcodeScanned("SUMMER");
            Wait(model);
            model.OnBarcodeScanned(ActiveLink);
            Wait(model);

            Assert.Equal("MTS Premium успешно применен", model.NotificationTitle);
            Assert.Null(Order.GetPromocodeData());
            Assert.Equal(PromocodeStatus.Disabled, model.PromocodeStatus);
            Assert.True(model.CanContinue());

            model.OnBarcodeScanned("SUMMER");
            Wait(model);
            Assert.Null(Order.GetPromocodeData());
        }

        /// <summary>
        /// Traced through with a group maximum of 2 and child maxima of 1, 2 and 2. A second add of
        /// the first child stays at 1, its own maximum. Adding the second child fills the group
        /// (1+1=2), so the third child is refused, giving counts 1, 1, 0. Removing the second child
        /// leaves 1, and clearing leaves 0 everywhere.
        /// </summary>
        [Fact]
        public void ModifierChoiceKeepsToItsLimits()
        {
            var group = new GroupModifier { ProductGroup = new ProductGroup { Name = "Молоко" }, MaximumAmount = 2 };
            foreach (var maxCount in new[] { 1, 2, 2 })
                group.Items.Add(new ChildModifier { Product = new Product(), MaximumAmount = maxCount });
            _bonus.GroupModifiers.Add(group);
            var session = Host.CreateEditSession();
            // The order item is added in an edit session that the model receives and the test
            // never submits.
            var model = new SelectModifierProductModel(group, session.AddOrderProductItem(1, _bonus, Order), Order, e => { }, session, Host);
            var ids = model.ModifiersItems.Select(item => item.Id).ToList();

            model.AddModifier(ids[0]);
            model.AddModifier(ids[0]);
            Assert.Equal(1, model.SelectedModifiers);
            model.AddModifier(ids[1]);
            model.AddModifier(ids[2]);
            Assert.Equal(new[] { 1, 1, 0 }, model.ModifiersItems.Select(item => item.Count));

            model.RemoveModifier(ids[1]);
            Assert.Equal(1, model.SelectedModifiers);
            model.ClearModifiers(null);
            Assert.Equal(0, model.SelectedModifiers);
            Assert.All(model.ModifiersItems, item => Assert.Equal(0, item.Count));
        }
    }
}
