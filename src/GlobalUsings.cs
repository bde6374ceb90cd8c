global using TextAlignment = RENNONEX.Core.UI.TextAlignment;
global using TextHelper = RENNONEX.Core.UI.TextHelper;
