// The app's own script: NavMenu calls customJsInterop.initialize after its first render to wire
// the side menu (.open-menu opens .sidebar and .overlay; .dismiss and .overlay close them).
window.customJsInterop = {
    initialize: function () {
        var sidebar = document.querySelector('.sidebar');
        var overlay = document.querySelector('.overlay');
        if (!sidebar || !overlay) {
            return;
        }
        var open = function (e) {
            e.preventDefault();
            sidebar.classList.add('active');
            overlay.classList.add('active');
        };
        var close = function () {
            sidebar.classList.remove('active');
            overlay.classList.remove('active');
        };
        document.querySelectorAll('.open-menu').forEach(function (el) { el.addEventListener('click', open); });
        document.querySelectorAll('.dismiss').forEach(function (el) { el.addEventListener('click', close); });
        overlay.addEventListener('click', close);
        sidebar.querySelectorAll('a').forEach(function (el) { el.addEventListener('click', close); });
    }
};
