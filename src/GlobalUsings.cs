// The scripts call the extension methods of CalviNor.Extensions and CalviNor.Extensions.Linq
// without importing those namespaces, so every file of the game imports them.
global using CalviNor.Extensions;
global using CalviNor.Extensions.Linq;
