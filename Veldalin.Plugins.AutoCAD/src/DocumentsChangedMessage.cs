/*
 * Payload-free message, sent after each created document is handled, signalling that the document
 * list changed.
 */
namespace Veldalin.Plugins;

public sealed record DocumentsChangedMessage;
