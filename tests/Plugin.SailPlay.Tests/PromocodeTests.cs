using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Wpf.Controls.NotificationBar;
using Plugin.SailPlay.App.Wpf.Models;
using Xunit;
using PromocodeStatus = Plugin.SailPlay.App.Helpers.PromocodeHelper.PromocodeStatus;

namespace Plugin.SailPlay.Tests
{
    public class PromocodeTests : HostTest
    {
        private OrderPromocodeModel Activate(string promocode)
        {
            var model = new OrderPromocodeModel(Order.Id, Keyboard, e => { }, Host) { Promocode = promocode };
            model.PromocodeActivate();
            Wait(model);
            return model;
        }

        [Fact]
        public void ActivatingActiveCodeStoresItAndRemoveClearsIt()
        {
            var model = Activate("SUMMER");
            Assert.Equal(PromocodeStatus.Active, model.PromocodeStatus);
            Assert.Equal("SUMMER", Order.GetPromocodeData());

            model.RemovePromocode();

            Assert.Null(Order.GetPromocodeData());
            Assert.Equal(PromocodeStatus.Default, model.PromocodeStatus);
        }

        [Fact]
        public void CodeIsActiveOnlyForItsGuestPhoneAndWhileActive()
        {
            // The guest's phone is read from the SailPlay.Checkin JSON. GUEST10 fails for
            // 79990000000 but succeeds for 79001234567, which shows the phone check at work.
            // WINTER is expected to be inactive for this guest as well.
            SetOrderData("SailPlay.Checkin", "{\"UserPhone\":\"79990000000\"}");
            Assert.Equal(PromocodeStatus.Inactive, Activate("GUEST10").PromocodeStatus);
            Assert.Equal(PromocodeStatus.Inactive, Activate("WINTER").PromocodeStatus);
            Assert.Null(Order.GetPromocodeData());

            SetOrderData("SailPlay.Checkin", "{\"UserPhone\":\"79001234567\"}");
            Assert.Equal(PromocodeStatus.Active, Activate("GUEST10").PromocodeStatus);
            Assert.Equal("GUEST10", Order.GetPromocodeData());
        }

        [Fact]
        public void TypedTextEndingInNewlineActivates()
        {
            // Setting the text without a newline does not activate. The trailing newline, as a
            // scanner sends it, triggers activation, and the code is stored without it.
            var model = new OrderPromocodeModel(Order.Id, Keyboard, e => { }, Host) { Promocode = "SUMMER" };
            model.Promocode = "SUMMER\n";
            Wait(model);

            Assert.True(model.IsPromocodeActivated);
            Assert.Equal("SUMMER", Order.GetPromocodeData());
        }

        [Fact]
        public void AnonymousScannedActiveCodeIsAppliedWithInformation()
        {
            var model = new AnonymousPreferencesModel(Order.Id, Keyboard, e => { }, Host);
            // Until a code or premium has been applied, the guest may not continue.
            Assert.False(model.CanContinue());

            model.OnBarcodeScanned("SUMMER");
            Wait(model);

            Assert.Equal(NotificationType.Information, model.NotificationType);
            Assert.Equal("Промокод был применен", model.NotificationTitle);
            Assert.Equal("SUMMER", Order.GetPromocodeData());
            Assert.True(model.CanContinue());
        }
    }
}
