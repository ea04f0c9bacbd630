global using Silver.Blazor.Infra;
global using Silver.Blazor.ExtendedServices;
