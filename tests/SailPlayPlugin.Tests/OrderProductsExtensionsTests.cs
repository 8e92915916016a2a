/*
 * Exercises the order extension methods against the in-memory host from the stubs: each test gets
 * a host with two products and one order that has two guests and no items, registered as
 * PluginContext.Operations so the extensions reach it. The host swaps in a new order snapshot
 * after every submitted edit, so tests compare a returned order with the one the host lists, and
 * check that the original is still listed when nothing should change.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Orders.GuestBlocks;
using SailPlayPlugin.API.Modules.Features.Marketings.Requests;
using SailPlayPlugin.App.Extensions.Order;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SailPlayPlugin.Tests
{
    public class OrderProductsExtensionsTests
    {
        private readonly OperationService _host = new OperationService();
        private readonly Product _cola = new Product(Guid.NewGuid(), "Cola");
        private readonly Product _cake = new Product(Guid.NewGuid(), "Cake");
        private readonly Guest _guest = new Guest(Guid.NewGuid(), "First");
        private readonly Order _order;

        public OrderProductsExtensionsTests()
        {
            // A fresh Guid per test keeps the static calc data stored by order id from leaking
            // between tests; the second guest lets the first test check that the item goes to the
            // first guest.
            _order = new Order(Guid.NewGuid(), new[] { _guest, new Guest(Guid.NewGuid(), "Second") }, new OrderItem[0]);
            _host.Products.AddRange(new[] { _cola, _cake });
            _host.Orders.Add(_order);
            // PluginContext is static, so each new test instance replaces the host the previous
            // one set.
            PluginContext.Operations = _host;
        }

        [Fact]
        public void AddSailPlayPreferenceProduct_AddsDishOnceToFirstGuest()
        {
            var result = _order.AddSailPlayPreferenceProduct(_cola.Id);

            var item = Assert.Single(result.Items);
            Assert.Equal((_cola, 1m, _guest), (item.Product, item.Amount, item.Guest));
            Assert.Same(_host.Orders.Single(), result);
            Assert.Equal(new[] { "Dish Cola added" }, _host.Notifications);
        }

        [Fact]
        public void AddSailPlayPreferenceProduct_UnknownProduct_ShowsError()
        {
            var result = _order.AddSailPlayPreferenceProduct(Guid.NewGuid());

            Assert.Empty(result.Items);
            Assert.Equal(new[] { "Failed to add position" }, _host.Errors);
            Assert.Empty(_host.Notifications);
        }

        [Fact]
        public void ProcessingAddingGiftsToOrder_AddsKnownSkusAsGifts()
        {
            // The second SKU of the first gift is not among the host's products, and the second
            // gift has no GiftPrice.
            var gifts = new List<GiftProduct>
            {
                new GiftProduct { Skus = new List<Guid> { _cola.Id, Guid.NewGuid() }, GiftPrice = 1 },
                new GiftProduct { Skus = new List<Guid> { _cake.Id } },
            };
            _order.SetMarketingActionCalcData(new CalcResponseContent { Gifts = gifts });

            var result = _order.ProcessingAddingGiftsToOrder();

            // Unknown SKUs are expected to be skipped, and a missing GiftPrice to become a unit
            // price of 0 rather than null.
            Assert.Equal(new[] { ("Cola", 1m, true), ("Cake", 0m, true) },
                result.Items.Select(x => (x.Product.Name, x.UnitPrice.Value, x.IsGift)));
        }

        [Fact]
        public void ProcessingAddingGiftsToOrder_WithoutCalcData_LeavesOrderUnchanged()
        {
            // With no calc data stored, the very same order is expected back and is still the one
            // the host lists.
            Assert.Same(_order, _order.ProcessingAddingGiftsToOrder());
            Assert.Same(_order, _host.Orders.Single());
        }

        [Fact]
        public void AddOrderProductGiftItem_AddsGiftWithAmountAndPrice()
        {
            // The second call runs on the snapshot returned by the first; omitting the price is
            // expected to give 0.
            var result = _order.AddOrderProductGiftItem(_cola, 2, 5).AddOrderProductGiftItem(_cake, 1);

            Assert.Equal(new[] { ("Cola", 2m, 5m, true), ("Cake", 1m, 0m, true) },
                result.Items.Select(x => (x.Product.Name, x.Amount, x.UnitPrice.Value, x.IsGift)));
            Assert.Same(_host.Orders.Single(), result);
        }

        [Fact]
        public void AddOrderProductGiftItem_NullProduct_Throws()
        {
            // A null product must throw before any edit is submitted, so the host still lists the
            // original order.
            Assert.Throws<ArgumentNullException>(() => _order.AddOrderProductGiftItem(null, 1));
            Assert.Same(_order, _host.Orders.Single());
        }
    }
}
