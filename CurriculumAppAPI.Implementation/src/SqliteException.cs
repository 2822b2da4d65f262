/*
 * A plain Exception subclass that carries only a message.
 */
using System;

internal class SqliteException : Exception {
	public SqliteException(string message) : base(message) {}
}
