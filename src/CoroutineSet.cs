/*
 * Runs several coroutines on the shared Coroutines runner and returns one Coroutine that ends only
 * after all of them have ended. Each entry gets a Check watcher that yields on it and then marks
 * it completed, while Wait polls the flags once per frame and clears the list when all are set.
 * Combine builds a set from enumerators or from already started coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//due to c# specification and coroutine specification
//it is necessary to have these wrappers in order to
//wait for multiple corroutines to exit

class CoSet
{
    public Coroutine func;
    public bool completed;
}

public class CoroutineSet
{
    private List<CoSet> routines = new List<CoSet>();


    private IEnumerator Wait()
    {
        bool compl;
        do
        {
            compl = true;
            foreach (var r in routines)
            {
                // An empty set counts as complete, so Wait ends after one frame.
                compl = r.completed && compl;
            }
            yield return 1;
        }
        while (!compl);
        routines.Clear();
    }

    //makes a coset member completed

    IEnumerator Check(CoSet c)
    {
        // Yielding a Coroutine resumes Check only after that coroutine has finished.
        yield return c.func;
        c.completed = true;
    }

    //runs a coroutine and adds it to the set
    public void Run(IEnumerator function)
    {
        var cs = new CoSet();
        cs.func = Coroutines.Run(function);
        Coroutines.Run(Check(cs));
        routines.Add(cs);
    }

    //wait in c# in non-blocking fashion
    public Coroutine WaitForCompletion()
    {
        return Coroutines.Run(Wait());
    }


    //combine multiple tasks
    public static Coroutine Combine(params IEnumerator[] cos)
    {
        CoroutineSet set = new CoroutineSet();
        foreach (var co in cos)
            set.Run(co);

        return set.WaitForCompletion();
    }

    public static Coroutine Combine(params Coroutine[] cos)
    {
        CoroutineSet set = new CoroutineSet();
        foreach (var co in cos)
        {
            var cs = new CoSet();
            cs.func = co;
            Coroutines.Run(set.Check(cs));
            set.routines.Add(cs);
        }
        return set.WaitForCompletion();
    }
}
