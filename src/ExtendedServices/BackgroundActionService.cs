/*
 * Hosted service that runs scheduled background actions. On each timer tick it walks every
 * solution in SilverApplication.Instance, reads that solution's background actions through a
 * scoped IActionService, groups them by user and authenticates each user in a scope of its own.
 * Actions that are published, inside their start and end window, and due by their recurrence start
 * as tasks in that user's scope. The tick awaits them all and then disposes the user scopes. Each
 * successful run is added to the action's SuccessFullRuns and saved, and that list decides when
 * the action is next due.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Silver.Application;
using Silver.BusinessEntities;
using Silver.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using Silver.Configuration.Models;
using Microsoft.Extensions.Logging;
using Silver.Models.Actions;

namespace Silver.Blazor.ExtendedServices
{
    public class BackgroundActionService : IHostedService, IDisposable
    {
        private readonly IServiceScopeFactory serviceScopeFactory;
        private IActionService actionService;

        private Timer _timer = null;

        /// <summary>
        /// Set for the length of one DoWork pass, so a timer tick that arrives meanwhile returns at
        /// once instead of overlapping; the finally block clears it.
        /// </summary>
        private bool processing = false;
        /// <summary>
        /// Timer period in seconds, read by StartAsync when it creates the timer.
        /// </summary>
        private int delayTime = 60;

        public BackgroundActionService(IConfiguration configuration, IServiceScopeFactory serviceScopeFactory)
        {
            this.serviceScopeFactory = serviceScopeFactory;
        }


        public void Dispose()
        {
            _timer?.Dispose();
        }

        private async void DoWork(object state)
        {
            
            if (processing)
                return;

            processing = true;
            List<Task> tasks = new List<Task>();
            // User scopes outlive the loops because the started RunAction tasks resolve services
            // from them; they are disposed only in finally, after those tasks end.
            List<IServiceScope> userScopes = new List<IServiceScope>();
            try
            {

                bool solutionsHasBg = false;

                foreach (var solution in SilverApplication.Instance.Solutions)
                {
                    // This scope only serves to list the solution's actions and is disposed at the
                    // end of each iteration.
                    using var scope = serviceScopeFactory.CreateScope();
                    actionService = scope.ServiceProvider.GetRequiredService<IActionService>();

                    List<BackgroundAction> bgActions = actionService.GetBackgroundActions(solution);

                    // A solution with no published action is skipped and does not set
                    // solutionsHasBg.
                    if (bgActions == null || bgActions.Count == 0 || !bgActions.Any(x => x.Published))
                        continue;

                    solutionsHasBg = true;
                    var usersActionGroup = bgActions.GroupBy(x => x.UserId);


                    foreach (var userGroup in usersActionGroup)
                    {

                        var userScope = serviceScopeFactory.CreateScope();
                        userScopes.Add(userScope);
                        {
                            IUserService userService = userScope.ServiceProvider.GetRequiredService<IUserService>();
 
                            var user = await userService.AuthenticateUserBySilverUserId(userGroup.Key);
 

                            // The group's actions run only if authentication left a logged-in user
                            // on the service; otherwise the whole group is skipped for this tick.
                            if (userService._loggedInUser != null)
                            {
                                foreach (BackgroundAction action in userGroup)
                                {
                                    if (!action.Published)
                                        continue;

                                    if (action.StartAt > DateTime.Now)
                                        continue;

                                    if (action.EndAt.HasValue && action.EndAt < DateTime.Now)
                                        continue;


                                    //One time action
                                    if (action.RecurrentValue == 0 && action.SuccessFullRuns.Count > 0)
                                        continue;

                                    //Recurency with tries
                                    if (action.NumberOfTries > 0 && action.SuccessFullRuns.Count >= action.NumberOfTries)
                                        continue;

                                    // A recurring action is due from its last successful run. E.g.
                                    // last run at 10:00, minutes type, RecurrentValue 15 gives
                                    // 10:15, so a tick at 10:10 skips it and a tick at 10:16 runs
                                    // it.
                                    if (action.RecurrentValue > 0)
                                    {
                                        var nextTime = GetNextRecurrentTime(action);

                                        if (nextTime > DateTime.Now)
                                            continue;
                                    }

                                    // The task is not awaited here, so actions of all users and
                                    // solutions run side by side and are awaited together below.
                                    tasks.Add(RunAction(userScope, solution, action));
                                }
                            }
                        }
                    }
                }

                if (!solutionsHasBg)
                {
                    delayTime = delayTime * 2;
                    processing = false;
                    return;
                }

                await Task.WhenAll(tasks);
                processing = false;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error: background actions failed: {ex.Message}");
            }
            finally
            {
                // ContinueWith waits for every task, faulted ones included, without rethrowing, so
                // no user scope is disposed while an action still uses it.
                await Task.WhenAll(tasks).ContinueWith(_ => { });
                foreach (var scopeToDispose in userScopes)
                    scopeToDispose.Dispose();
                processing = false;
            }
        }

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            // The first tick fires at once, then every delayTime seconds, 60 by default.
            _timer = new Timer(DoWork, null, TimeSpan.Zero, TimeSpan.FromSeconds(delayTime));
        }

        /// <summary>
        /// Runs the action with the IActionService of the user's authenticated scope. If
        /// RunBackgroundAction throws, no run is recorded or saved, so the action stays due on the
        /// next tick.
        /// </summary>
        public async Task RunAction(IServiceScope scope, SilverSolution solution, BackgroundAction action)
        {
            IActionService actionService = scope.ServiceProvider.GetRequiredService<IActionService>();

            await actionService.RunBackgroundAction(solution, action);

            action.SuccessFullRuns.Add(DateTime.Now);
            Console.BackgroundColor = ConsoleColor.Blue;
            Console.ForegroundColor = ConsoleColor.White;
            Console.WriteLine($"Info: background action {action.Name} ran successfully at {DateTime.Now}");
            Console.WriteLine($"Warning: background action {action.Name} ran successfully at {DateTime.Now}");
            Console.WriteLine($"Error: background action {action.Name} ran successfully at {DateTime.Now}");
            await actionService.SaveAction(solution, action);
        }

        /// <summary>
        /// With no successful run yet, or a recurrence type not listed, returns a minute ago, so
        /// the action counts as due. Otherwise adds RecurrentValue units to the last run; weekly
        /// multiplies by seven, so a value of 2 adds 14 days.
        /// </summary>
        public DateTime GetNextRecurrentTime(BackgroundAction bgAction)
        {
            if (bgAction.SuccessFullRuns.Count == 0)
                return DateTime.Now.AddMinutes(-1);

            var lastTime = bgAction.SuccessFullRuns.Last();

            switch (bgAction.RecurrentType)
            {
                case BackgroundWorkerRecurrentTypes.minutes:
                    return lastTime.AddMinutes(bgAction.RecurrentValue);
                case BackgroundWorkerRecurrentTypes.hours:
                    return lastTime.AddHours(bgAction.RecurrentValue);
                case BackgroundWorkerRecurrentTypes.daily:
                    return lastTime.AddDays(bgAction.RecurrentValue);
                case BackgroundWorkerRecurrentTypes.weekly:
                    return lastTime.AddDays(bgAction.RecurrentValue * 7);
                case BackgroundWorkerRecurrentTypes.monthly:
                    return lastTime.AddMonths(bgAction.RecurrentValue);
                case BackgroundWorkerRecurrentTypes.yearly:
                    return lastTime.AddYears(bgAction.RecurrentValue);
            }

            return DateTime.Now.AddMinutes(-1);

        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            // Stops further ticks without disposing the timer; Dispose releases it.
            _timer?.Change(Timeout.Infinite, 0);
            return Task.CompletedTask;
        }
    }
}
