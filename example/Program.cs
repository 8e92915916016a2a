/*
 * Simulates a restaurant host with three products and one single-guest order, and installs it as
 * the plugin's operations. It then adds preference products, stores a loyalty calculation with two
 * gifts under the order's Id, and runs gift processing. Last, it prints the host's notifications,
 * its errors and each item in the order.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Orders.GuestBlocks;
using SailPlayPlugin.API.Modules.Features.Marketings.Requests;
using SailPlayPlugin.App.Extensions.Order;
using Serilog;
using System;
using System.Collections.Generic;

// The host's part: products, an order with a guest, and the operations handed to the plugin.
Log.Logger = new LoggerConfiguration().WriteTo.Console().CreateLogger();
var host = new OperationService();
var dish = new Product(Guid.NewGuid(), "SailPlay service dish");
var cola = new Product(Guid.NewGuid(), "Cola");
var cake = new Product(Guid.NewGuid(), "Cake");
host.Products.AddRange(new[] { dish, cola, cake });
host.Orders.Add(new Order(Guid.NewGuid(), new[] { new Guest(Guid.NewGuid(), "Guest 1") }, new OrderItem[0]));
// Set this before any order extension call, because GetCurrentVersion reads orders through
// PluginContext.Operations.
PluginContext.Operations = host;

IOrder order = host.Orders[0].AddSailPlayPreferenceProduct(dish.Id);
// This Guid matches no product on the host.
order = order.AddSailPlayPreferenceProduct(Guid.NewGuid());

// The loyalty service's answer: two gifts, one with a sku the host does not know.
order.SetMarketingActionCalcData(new CalcResponseContent
{
    Gifts = new List<GiftProduct>
    {
        new GiftProduct { Skus = new List<Guid> { cola.Id, Guid.NewGuid() }, GiftPrice = 1 },
        new GiftProduct { Skus = new List<Guid> { cake.Id } },
    },
});
// The calculation is kept in a static dictionary keyed by order Id, so any later order instance
// with the same Id still reads it.
order = order.ProcessingAddingGiftsToOrder().AddOrderProductGiftItem(cake, 2, 5);

host.Notifications.ForEach(x => Console.WriteLine($"Notification: {x}"));
host.Errors.ForEach(x => Console.WriteLine($"Error: {x}"));
foreach (var item in order.Items)
{
    // A null UnitPrice prints "from menu".
    Console.WriteLine($"{item.Product.Name} x{item.Amount}, price {item.UnitPrice?.ToString() ?? "from menu"}, {item.Guest.Name}, gift: {item.IsGift}");
}
