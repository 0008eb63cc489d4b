-- The console's table, applied when the database lacks it: one row a printer.
CREATE TABLE Printer (
    nmPrinter TEXT PRIMARY KEY,
    stKeepHistory INTEGER NOT NULL DEFAULT 0,
    stCopies INTEGER NOT NULL DEFAULT 0,
    nmAdmin TEXT,
    dsPassword TEXT,
    logPath TEXT
);
