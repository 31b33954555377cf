using System.Windows;

// Themes/Generic.xaml, in this assembly, holds the default styles of GalvaRia's own controls (Win11Button).
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
