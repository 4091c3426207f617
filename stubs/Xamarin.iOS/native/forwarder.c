/* Stand-in native forwarder (filled in by the platform stand-in). */
