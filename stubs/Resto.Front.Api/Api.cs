// Stand-in for the POS host's plugin API (Resto.Front.Api), which no registry serves: only the members the plugin
// calls, over an in-memory host holding its products, orders and the messages shown. Orders are snapshots: a submitted
// edit lists a new order instance in place of the old one.
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Orders.GuestBlocks;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Exceptions;

namespace Resto.Front.Api
{
    public static class PluginContext
    {
        public static IOperationService Operations { get; set; }
    }

    public interface IOperationService
    {
        IProduct GetProductById(Guid productId);

        IEditSession CreateEditSession();

        IReadOnlyList<IOrder> GetOrders(bool includeDeleted, bool includeClosed);

        void AddNotificationMessage(string message);

        void AddErrorMessage(string message);
    }

    public sealed class OperationService : IOperationService
    {
        public List<IProduct> Products { get; } = new();

        public List<Order> Orders { get; } = new();

        public List<string> Notifications { get; } = new();

        public List<string> Errors { get; } = new();

        public IProduct GetProductById(Guid productId) =>
            Products.FirstOrDefault(x => x.Id == productId) ?? throw new EntityNotFoundException($"Product {productId} not found");

        public IEditSession CreateEditSession() => new EditSession();

        // This host keeps no deleted or closed orders, so both flags list the same orders.
        public IReadOnlyList<IOrder> GetOrders(bool includeDeleted, bool includeClosed) => Orders.ToList();

        public void AddNotificationMessage(string message) => Notifications.Add(message);

        public void AddErrorMessage(string message) => Errors.Add(message);

        internal void Apply(Guid orderId, Func<Order, Order> change)
        {
            var index = Orders.FindIndex(x => x.Id == orderId);
            Orders[index] = change(Orders[index]);
        }
    }
}

namespace Resto.Front.Api.Data.Assortment
{
    public interface IProduct
    {
        Guid Id { get; }

        string Name { get; }
    }

    public sealed record Product(Guid Id, string Name) : IProduct;
}

namespace Resto.Front.Api.Data.Orders.GuestBlocks
{
    public sealed record Guest(Guid Id, string Name);
}

namespace Resto.Front.Api.Data.Orders
{
    public interface IOrder
    {
        Guid Id { get; }

        IReadOnlyList<Guest> Guests { get; }

        IReadOnlyList<OrderItem> Items { get; }
    }

    public sealed record Order(Guid Id, IReadOnlyList<Guest> Guests, IReadOnlyList<OrderItem> Items) : IOrder;

    public sealed record OrderItem(Guid Id, IProduct Product, decimal Amount, decimal? UnitPrice, Guest Guest, bool IsGift);
}

namespace Resto.Front.Api.Editors
{
    public interface IEditSession
    {
        void AddOrderProductItem(decimal amount, IProduct product, IOrder order, Guest guest);

        void AddOrderProductItem(Guid itemId, decimal amount, IProduct product, IOrder order, Guest guest, decimal? unitPrice = null);

        void MarkItemAsGift(Guid itemId, IOrder order);

        void SubmitChanges(IOperationService operationService);
    }

    public sealed class EditSession : IEditSession
    {
        private readonly List<(Guid OrderId, Func<Order, Order> Change)> _changes = new();

        // With no unit price given, the item keeps none: the menu price applies.
        public void AddOrderProductItem(decimal amount, IProduct product, IOrder order, Guest guest) =>
            AddOrderProductItem(Guid.NewGuid(), amount, product, order, guest);

        public void AddOrderProductItem(Guid itemId, decimal amount, IProduct product, IOrder order, Guest guest, decimal? unitPrice = null) =>
            _changes.Add((order.Id, x => x with { Items = x.Items.Append(new OrderItem(itemId, product, amount, unitPrice, guest, false)).ToList() }));

        public void MarkItemAsGift(Guid itemId, IOrder order) =>
            _changes.Add((order.Id, x => x with { Items = x.Items.Select(i => i.Id == itemId ? i with { IsGift = true } : i).ToList() }));

        public void SubmitChanges(IOperationService operationService)
        {
            _changes.ForEach(x => ((OperationService)operationService).Apply(x.OrderId, x.Change));
            _changes.Clear();
        }
    }
}

namespace Resto.Front.Api.Exceptions
{
    public class EntityNotFoundException : Exception
    {
        public EntityNotFoundException(string message) : base(message)
        {
        }
    }

    public class ConstraintViolationException : Exception
    {
    }
}
