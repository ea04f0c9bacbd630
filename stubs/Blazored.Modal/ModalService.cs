// Stand-in for Blazored.Modal, written from the project's calls: the modal service, its results and its registration.
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;

namespace Blazored.Modal.Services
{
    public interface IModalService
    {
        /// <summary>Opens a modal showing TComponent; its Result completes when the modal closes.</summary>
        IModalReference Show<TComponent>(string title, IDictionary<string, object> parameters = null) where TComponent : IComponent;
    }

    public interface IModalReference
    {
        Task<ModalResult> Result { get; }
    }

    public class ModalResult
    {
        public object Data { get; private init; }
        public bool Cancelled { get; private init; }

        public static ModalResult Ok(object data) => new() { Data = data };
        public static ModalResult Cancel() => new() { Cancelled = true };
    }

    internal class ModalService : IModalService
    {
        internal List<BlazoredModalInstance> Open { get; } = new();
        internal event Action Changed;

        /// <summary>
        /// Only a title and a dictionary of parameters are taken here; Blazored.Modal's Show takes
        /// ModalParameters and optional ModalOptions (position, size, background cancel), none of
        /// which this stub supports.
        /// </summary>
        public IModalReference Show<TComponent>(string title, IDictionary<string, object> parameters = null) where TComponent : IComponent
        {
            var modal = new BlazoredModalInstance(this, title, typeof(TComponent), parameters);
            Open.Add(modal);
            Changed?.Invoke();
            return modal;
        }

        internal void Close(BlazoredModalInstance modal)
        {
            Open.Remove(modal);
            Changed?.Invoke();
        }
    }
}

namespace Blazored.Modal
{
    /// <summary>One open modal, cascaded to the component it shows.</summary>
    public class BlazoredModalInstance : IModalReference
    {
        private readonly ModalService service;
        private readonly TaskCompletionSource<ModalResult> result = new();

        internal BlazoredModalInstance(ModalService service, string title, Type component, IDictionary<string, object> parameters)
        {
            this.service = service;
            Title = title;
            Component = component;
            Parameters = parameters;
        }

        internal string Title { get; }
        internal Type Component { get; }
        internal IDictionary<string, object> Parameters { get; }
        public Task<ModalResult> Result => result.Task;

        public Task CloseAsync(ModalResult modalResult)
        {
            service.Close(this);
            result.TrySetResult(modalResult);
            return Task.CompletedTask;
        }

        public Task CancelAsync() => CloseAsync(ModalResult.Cancel());
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class BlazoredModalServiceCollectionExtensions
    {
        public static IServiceCollection AddBlazoredModal(this IServiceCollection services) =>
            services.AddScoped<IModalService, ModalService>();
    }
}
