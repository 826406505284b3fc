/*
 * Constant-data row pairing an int n_ID with a content String.
 */
using System;
using Galnevia.Common;

public class RANDOMBUFF_TIP : ConstDataRow<RANDOMBUFF_TIP>
{
    public int n_ID;
    public String s_CONTENT;
}
