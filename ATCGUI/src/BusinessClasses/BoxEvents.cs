/*
 * Declares Prism CompositePresentationEvent<T> events for tool and box updates, box deactivation
 * and assimilation, badge scans carrying an Employee, and a boolean box-secured result.
 */
using System;
using AlriTra.Common;
using Microsoft.Practices.Composite.Presentation.Events;

namespace ATCGUI.BusinessClasses
{
    public class UpdateTool : CompositePresentationEvent<int>
    {
    }

    public class UpdateBox : CompositePresentationEvent<object>
    {
    }

    public class DeactivateBox : CompositePresentationEvent<object>
    {
    }

    public class BoxAssimilated : CompositePresentationEvent<object>
    {
    }

    public class ValidBadgeScanned : CompositePresentationEvent<Employee>
    {
    }

    public class BoxSecuredResult : CompositePresentationEvent<Boolean>
    {
    }
}
