/*
 * Lists the validation kinds a form field can use: none or email.
 */
using UnityEngine;

namespace ZenteNo.Form
{
    public enum Validator
    {
        None,
        Email
    }
}
