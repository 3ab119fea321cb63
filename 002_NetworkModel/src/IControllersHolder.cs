using System.Collections.Generic;

/// <summary>Something that holds car controllers for a race stage: a stage itself, or a generator of them.</summary>
public interface IControllersHolder
{
    List<CarController> Controllers();
}
