/*
 * Coordinates interactive sign-in when an outgoing call fails with an
 * OutgoingAuthorizationProblemException. RunAsync callers wait on a shared queue with one request
 * per solution, profile and identity. The first queued request is Active, and only it can be
 * completed. If it completes as Authorized, the operation is retried once. Problems that signing
 * in cannot solve go to a deduplicated Problems list. Changed is raised outside the lock so
 * subscribers can read the state again.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Silver.Security;
using Silver.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Silver.Blazor.ExtendedServices;

public sealed class InteractiveAuthorizationRequest
{
    internal InteractiveAuthorizationRequest(OutgoingAuthorizationProblemException problem, string identity)
    {
        Problem = problem;
        Identity = identity;
        // Continuations run asynchronously, so awaiting callers do not resume inline while
        // Complete, Dispose or RequestAsync still hold the coordinator's lock.
        Completion = new TaskCompletionSource<InteractiveAuthorizationResult>(TaskCreationOptions.RunContinuationsAsynchronously);
    }

    public OutgoingAuthorizationProblemException Problem { get; }

    public string Identity { get; }

    internal TaskCompletionSource<InteractiveAuthorizationResult> Completion { get; }

    /// <summary>
    /// Number of RequestAsync calls still awaiting this request; only read and changed under the
    /// coordinator's lock.
    /// </summary>
    internal int Waiters { get; set; }
}

public sealed class InteractiveAuthorizationCoordinator : IDisposable
{
    private readonly object gate = new();
    private readonly List<InteractiveAuthorizationRequest> pending = new();
    private readonly List<OutgoingAuthorizationProblemException> problems = new();
    private bool disposed;

    public event Action Changed;

    public InteractiveAuthorizationRequest Active
    {
        get { lock (gate) return pending.FirstOrDefault(); }
    }

    public IReadOnlyList<InteractiveAuthorizationRequest> Queued
    {
        get { lock (gate) return pending.Skip(1).ToArray(); }
    }

    public IReadOnlyList<OutgoingAuthorizationProblemException> Problems
    {
        get { lock (gate) return problems.ToArray(); }
    }

    public async Task<InteractiveAuthorizationResult> RequestAsync(OutgoingAuthorizationProblemException problem, string identity, CancellationToken cancellationToken = default)
    {
        if (!problem.CanSignIn || string.IsNullOrWhiteSpace(problem.ProfileId))
        {
            Report(problem);
            return InteractiveAuthorizationResult.Failed;
        }

        InteractiveAuthorizationRequest request;
        lock (gate)
        {
            if (disposed) return InteractiveAuthorizationResult.Cancelled;
            // Joins an existing request for the same solution, profile and identity, so concurrent
            // failures share one sign-in request.
            request = pending.FirstOrDefault(item => item.Problem.SolutionId == problem.SolutionId && item.Problem.ProfileId == problem.ProfileId && item.Identity == identity);
            if (request == null)
            {
                request = new InteractiveAuthorizationRequest(problem, identity);
                pending.Add(request);
            }
            request.Waiters++;
        }
        Changed?.Invoke();
        // Cancelling the token ends only this caller's wait, with Cancelled; other waiters keep
        // waiting.
        try { return await request.Completion.Task.WaitAsync(cancellationToken); }
        catch (OperationCanceledException) { return InteractiveAuthorizationResult.Cancelled; }
        finally
        {
            lock (gate)
            {
                request.Waiters--;
                // The last waiter to leave removes a still-pending request and completes it as
                // Cancelled. E.g. with two waiters, one cancels and the count drops from 2 to 1,
                // so the request stays; when the other leaves, 1 to 0 removes it. After Complete,
                // Remove fails and nothing more happens.
                if (request.Waiters == 0 && pending.Remove(request)) request.Completion.TrySetResult(InteractiveAuthorizationResult.Cancelled);
            }
            Changed?.Invoke();
        }
    }

    public void Complete(InteractiveAuthorizationRequest request, InteractiveAuthorizationResult result)
    {
        lock (gate)
        {
            // Ignores any request that is not at the head of the queue, so a result only resolves
            // the Active request.
            if (pending.Count == 0 || pending[0] != request) return;
            pending.RemoveAt(0);
            request.Completion.TrySetResult(result);
        }
        Changed?.Invoke();
    }

    public void Report(OutgoingAuthorizationProblemException problem)
    {
        // Problems are deduplicated by solution, profile and category; Changed is raised even when
        // nothing was added.
        lock (gate)
            if (!problems.Any(item => item.SolutionId == problem.SolutionId && item.ProfileId == problem.ProfileId && item.Category == problem.Category))
                problems.Add(problem);
        Changed?.Invoke();
    }

    public void Dismiss(OutgoingAuthorizationProblemException problem)
    {
        lock (gate) problems.Remove(problem);
        Changed?.Invoke();
    }

    public void Dispose()
    {
        lock (gate)
        {
            disposed = true;
            // Every waiter receives Cancelled; Changed is not raised here.
            foreach (var item in pending) item.Completion.TrySetResult(InteractiveAuthorizationResult.Cancelled);
            pending.Clear();
            problems.Clear();
        }
    }
}

public sealed class InteractiveAuthorizationOperations : IInteractiveAuthorizationOperations
{
    private readonly InteractiveAuthorizationCoordinator coordinator;
    private readonly IUserService users;

    public InteractiveAuthorizationOperations(InteractiveAuthorizationCoordinator coordinator, IUserService users)
    {
        this.coordinator = coordinator;
        this.users = users;
    }

    public async Task<InteractiveOperationResult<T>> RunAsync<T>(Func<Task<T>> operation, CancellationToken cancellationToken = default)
    {
        try { return new InteractiveOperationResult<T> { Succeeded = true, Value = await operation() }; }
        catch (OutgoingAuthorizationProblemException problem)
        {
            // A problem that signing in cannot fix, or whose operation cannot be rerun, is only
            // reported.
            if (!problem.CanSignIn || !problem.CanRetryOperation)
            {
                coordinator.Report(problem);
                return new InteractiveOperationResult<T> { Problem = problem };
            }
            var identity = GetIdentity();
            if (identity == null)
            {
                coordinator.Report(problem);
                return new InteractiveOperationResult<T> { Problem = problem };
            }
            var result = await coordinator.RequestAsync(problem, identity, cancellationToken);
            // Any result other than Authorized returns the original problem without rerunning the
            // operation.
            if (result != InteractiveAuthorizationResult.Authorized) return new InteractiveOperationResult<T> { Problem = problem };
            // This is the single retry: a second authorization failure is reported, not retried.
            // Other exceptions propagate from both attempts.
            try { return new InteractiveOperationResult<T> { Succeeded = true, Value = await operation() }; }
            catch (OutgoingAuthorizationProblemException retryProblem) { coordinator.Report(retryProblem); return new InteractiveOperationResult<T> { Problem = retryProblem }; }
        }
    }

    public string GetIdentity()
    {
        var user = users.GetLoggedInUser();
        // The prefixes stop a user id and a partner id with the same value from joining one
        // request; a logged-in user wins over a partner.
        if (user != null) return "user:" + user.LoggedInUserID;
        var partner = users.GetLoggedInPartner();
        if (partner != null) return "partner:" + partner.CurrentPartner;
        return null;
    }
}
