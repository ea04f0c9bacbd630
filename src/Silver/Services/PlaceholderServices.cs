/*
 * Declares six empty interfaces, each paired with an empty class that implements it, so each
 * interface can be registered against its class even though neither side has any member to call.
 */
namespace Silver.Services;

// Registered by Startup but not called by the UI yet.

public interface IResourceService { }
public class ResourceService : IResourceService { }

public interface INotificationService { }
public class NotificationService : INotificationService { }

public interface ILayoutService { }
public class LayoutService : ILayoutService { }

public interface IPdfGeneratorWebService { }
public class PdfGeneratorWebService : IPdfGeneratorWebService { }

public interface ISilverPdfGenerator { }
public class SilverPdfGenerator : ISilverPdfGenerator { }

public interface IIndexButtonService { }
public class IndexButtonService : IIndexButtonService { }
